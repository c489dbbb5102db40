/*
 * Builds the weapon shop when the object wakes. It takes every IAPid except the two default ones
 * as a SKU and matches each SKU to the Weapon objects loaded from the Weapons resources. For each
 * match it clones a UI tile from Template and adds a hidden 3D preview under WeaponRoot, scaled by
 * weapon class and collider size. Refresh later marks the selected tile, updates the buy, equip
 * and armed badges from purchases and the loadout, and sets the scroll target that Update animates
 * through the shared scroll fields.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AllGoodsLoader : MonoBehaviour {
	
	public GameObject Template;
    public RectTransform Scroll;
    public Transform WeaponRoot;
	/// <summary>
	/// Filled in LoadAllGoods with one entry per Weapon whose GoogleIAPKey matches a SKU, in IAPid
	/// enum order.
	/// </summary>
	public List <ShopItem> Goods = new List<ShopItem>();
    Image Icon;
    Button SelectButton;
    GameObject Equip;
    GameObject Buy;
    GameObject Armed;
    Text ItemName;

    float ScrollPositionStart, ScrollPositionEnd;
    private List <string> GoodsSKU = new List<string>();
    private Vector2 ScrollPosition = Vector2.zero;

    /// <summary>
    /// Animation progress from 0 to 1. The starting value of 1 makes the first Update snap once to
    /// ScrollPositionEnd, and 20 marks the animation as done.
    /// </summary>
    float scroll = 1;
	
	[System.Serializable]
    public class ShopItem{
        public GameObject go;
        public GameObject equip;
        public GameObject buy;
        public GameObject armed;
        public Button button;
        public string SKU;
        public Sprite Icon;
        public Sprite Icon2D;
        public bool isPurchased;
        public GameObject Root3D;
        public Weapon weapon;

        public ShopItem(string sku, Sprite icon, Sprite icon2d, bool ispurchased, GameObject root3d, Weapon w)
        {
            SKU = sku;
            Icon = icon;
            Icon2D = icon2d;
            isPurchased = ispurchased;
            Root3D = root3d;
			weapon = w;
        }
    }

	void Awake()
    {
        LoadAllGoods();
    }

	private void LoadAllGoods()
    {
        foreach (ShopManager.IAPid s in System.Enum.GetValues(typeof(ShopManager.IAPid)))
            if (s != ShopManager.IAPid.defaultGrenade && s != ShopManager.IAPid.defaultMedkit)
                GoodsSKU.Add(s.ToString());

        // LoadAll pulls the Weapons resources into memory so that FindObjectsOfTypeAll can see
        // them.
        Resources.LoadAll("Weapons");
        var weapons = Resources.FindObjectsOfTypeAll<Weapon>();
        foreach (string s in GoodsSKU)
        {
            foreach (Weapon weapon in weapons)
                if (weapon.GoogleIAPKey.ToString() == s)
                {
                    Goods.Add(new ShopItem(s, weapon.WeaponShopIcon, weapon.WeaponIcon, Singleton<ShopManager>.GetInstance().CheckIAP(s), weapon.gameObject, weapon));
                }
        }

        foreach (ShopItem s in Goods)
        {
            GameObject g = Instantiate(Template);
            g.transform.SetParent(transform);
            g.transform.localScale = Vector3.one;
            g.SetActive(true);
            Icon = g.GetComponent<Image>();
            SelectButton = g.GetComponent<Button>();
            // Template's children are read by index: 0 is the equip badge, 1 the buy badge, 2 the
            // armed badge and 3 the name label.
            Equip = g.transform.GetChild(0).gameObject;
            Buy = g.transform.GetChild(1).gameObject;
            Armed = g.transform.GetChild(2).gameObject;
            ItemName = g.transform.GetChild(3).GetComponent<Text>();
            g.GetComponent<Item>().SKU = s.SKU;
            s.button = SelectButton;
            s.go = g;
            s.equip = Equip;
            s.buy = Buy;
            s.armed = Armed;

            //setup data
            Icon.sprite = s.Icon;
            Equip.SetActive(s.isPurchased);

            //setup 3d for shop
            GameObject Weapon3D = Instantiate(s.Root3D);
            s.weapon = Weapon3D.GetComponent<Weapon>();
            // From here s.weapon refers to the disabled preview copy, not the prefab.
            Weapon3D.GetComponent<Weapon>().enabled = false;
            Weapon3D.transform.position = Vector3.zero;

            GameObject Pivot = new GameObject(s.Root3D.name + "_pivot");
            Pivot.transform.position = GetPivotAndHideHands(Weapon3D);
            Weapon3D.transform.SetParent(Pivot.transform);

            Pivot.transform.SetParent(WeaponRoot);
            Pivot.transform.localPosition = Vector3.zero;
			
			float scale = 0;
			// CSV data is loaded on the prefab before WeaponClass is read. A class missing from
			// the switch leaves scale at 0, which shrinks the pivot to nothing.
			s.Root3D.GetComponent<Weapon>().LoadCSVData();
			switch(s.Root3D.GetComponent<Weapon>().WeaponClass)
			{
			case Weapon.WeaponClassType.AssaultRifle:
				scale = 2.5f;
				break;
			case Weapon.WeaponClassType.Shotgun:
				scale = 2.5f;
				break;
			case Weapon.WeaponClassType.Mashinegun:
				scale = 2.5f;
				break;
			case Weapon.WeaponClassType.SMG:
				scale = 1.5f;
				break;
			case Weapon.WeaponClassType.Pistol:
				scale = 1f;
				break;
			case Weapon.WeaponClassType.SniperRifle:
				scale = 2.5f;
				break;
			case Weapon.WeaponClassType.Attachment:
				scale = 1.5f;
				break;
			}
			
			// Dividing by the largest collider side evens out preview sizes: a rifle whose largest
			// side is 0.5 gets 2.5 / 0.5 = 5.
			Pivot.transform.localScale = Vector3.one * (scale / GetZSize(Weapon3D));
            Pivot.transform.localRotation = Quaternion.Euler(new Vector3(-10, 0, 0));

            // From here Root3D refers to the hidden pivot, not the prefab.
            s.Root3D = Pivot;
            Pivot.SetActive(false);

            ItemName.text = s.weapon.WeaponName;
        }
    }

	public void Refresh(string SKU)
	{
		foreach (ShopItem s in Goods)
		{
			// Only the tile whose SKU matches is disabled, which marks it as selected and also
			// sets the scroll target.
			s.button.interactable = s.SKU != SKU;
			//scroll position
			if(!s.button.interactable) 
			{
				ScrollPositionStart = s.button.transform.parent.GetComponent<RectTransform>().anchoredPosition.x;
				// Example: a tile at x 1200 gives an end of -(1200 - 400) = -800. The animation
				// starts only when this end differs from the start.
				ScrollPositionEnd = -(s.button.GetComponent<RectTransform>().anchoredPosition.x - 400);
				if(Mathf.Abs(ScrollPositionStart - ScrollPositionEnd) > Mathf.Epsilon)
					scroll = 0;
			}
            s.isPurchased = Singleton<ShopManager>.GetInstance().CheckIAP(s.SKU);
            s.buy.SetActive(!s.isPurchased);
            // Equip shows for owned items that are in neither loadout slot, and Armed shows for
            // owned items in either slot. SKUs that contain scope or attachment show neither
            // badge.
            s.equip.SetActive(s.isPurchased && PlayerDataManager.LightWeapon != s.SKU && PlayerDataManager.HeavyWeapon != s.SKU  && !s.SKU.Contains("scope") && !s.SKU.Contains("attachment"));
            s.armed.SetActive(s.isPurchased && (PlayerDataManager.LightWeapon == s.SKU || PlayerDataManager.HeavyWeapon == s.SKU) && !s.SKU.Contains("scope") && !s.SKU.Contains("attachment"));
        }
    }

    /// <summary>
    /// Hides each skinned mesh whose root bone name lacks weapon and returns the BoxCollider
    /// center, so the pivot sits at the collider's middle for rotation and scale. A missing
    /// BoxCollider or rootBone throws.
    /// </summary>
    public Vector3 GetPivotAndHideHands(GameObject WeaponObject)
    {
        SkinnedMeshRenderer[] smr = WeaponObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer s in smr)
        {
            if (!s.rootBone.name.Contains("weapon"))  s.gameObject.SetActive(false);
        }

        return WeaponObject.GetComponent<BoxCollider>().center;
    }

	public float GetZSize(GameObject WeaponObject)
	{
		Vector3 size = WeaponObject.GetComponent<BoxCollider>().size;
		return Mathf.Max(size.x, size.y, size.z);
	}

    void Update()
    {
        if (scroll < 1)
        {
            // Progress grows by 3 per second, so the slide takes about a third of a second, and
            // each position is clamped between 801 minus the content width and 0.
            ScrollPosition.x = Mathf.Clamp(Mathf.Lerp(ScrollPositionStart, ScrollPositionEnd, scroll), -Scroll.sizeDelta.x + 801, 0);
            Scroll.anchoredPosition = ScrollPosition;
            scroll += Time.deltaTime * 3;
        }
        else if (scroll < 10)  
        {
            // When progress reaches 1, one frame snaps to the exact clamped end and sets 20, which
            // leaves both branches idle until Refresh resets progress.
            ScrollPosition.x = Mathf.Clamp(ScrollPositionEnd, -Scroll.sizeDelta.x + 801, 0);
            Scroll.anchoredPosition = ScrollPosition;
            scroll = 20;
        }
    }

}
