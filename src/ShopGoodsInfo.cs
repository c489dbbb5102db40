/*
 * Shows one good: LoadInfo turns on only the chosen good's 3D model and takes its weapon name,
 * shows a price only once the shop has loaded (otherwise leaves it empty), then refreshes the
 * loader.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop screen's view of the chosen good.
/// </summary>
public class ShopGoodsInfo : MonoBehaviour
{
	public AllGoodsLoader Loader;
	public Text Name;
	public Text Price;

	public void LoadInfo(string SKU)
	{
		foreach (AllGoodsLoader.ShopItem item in Loader.Goods)
		{
			item.Root3D.SetActive(item.SKU == SKU);

			if (item.SKU == SKU)
			{
				Name.text = item.weapon.WeaponName;
			}
		}

		GoogleProductTemplate info = ShopManager.GetInstance().Loaded ? ShopManager.GetInstance().GetIAPinfo(SKU) : null;
		Price.text = info != null ? info.LocalizedPrice : string.Empty;

		Loader.Refresh(SKU);
	}
}
