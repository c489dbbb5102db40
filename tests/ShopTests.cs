/*
 * Exercises the in-game shop on a menu scene that is built fresh for each test. The tests cover
 * listing the goods, opening the shop offline and online, refused purchases, and the rules
 * CheckIAP uses to decide what is owned. The constructor builds the menu and runs one frame, so
 * the goods list is filled before any test body starts. Good finds a listed item whose SKU string
 * equals the enum value's name. Everything before a test's Online call runs offline.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : Play
{
	/// <summary>
	/// xUnit creates a new instance for each test, so every test gets its own menu.
	/// </summary>
	readonly Scenes.Menu Menu;

	public ShopTests()
	{
		Menu = Scenes.BuildMenu();
		Engine.Frame(Frame);
	}

	AllGoodsLoader.ShopItem Good(ShopManager.IAPid sku)
	{
		// Find returns null when no listed SKU equals the enum name.
		return Menu.Goods.Goods.Find(g => g.SKU == sku.ToString());
	}

	[Fact]
	public void TheShopListsTheWeaponsAndShowsTheChosenOne()
	{
		// Four goods are expected. The default pistol starts owned and equipped. The sniper rifle
		// starts unowned, with its weapon component disabled.
		Assert.Equal(4, Menu.Goods.Goods.Count);
		AllGoodsLoader.ShopItem sniper = Good(ShopManager.IAPid.weapon_sr_l96a1), pistol = Good(ShopManager.IAPid.defaultLightWeapon);
		// Child 3 of the item's object is expected to hold its name label.
		Assert.Equal("L96A1", sniper.go.transform.GetChild(3).GetComponent<Text>().text);
		Assert.True(pistol.isPurchased && pistol.equip.activeSelf);
		Assert.False(sniper.isPurchased || sniper.equip.activeSelf);
		Assert.False(sniper.weapon.enabled);

		Menu.Shop.EnterShop();
		// The shop is given 1.1 seconds to finish opening before an item is picked.
		Run(1.1f);
		sniper.go.GetComponent<Item>().ChangeToThis();

		Assert.Equal("L96A1", Menu.GoodsInfo.Name.text);
		// The test is still offline here, and the price text stays empty.
		Assert.Equal(string.Empty, Menu.GoodsInfo.Price.text);
		Assert.True(sniper.Root3D.activeSelf);
		Assert.False(pistol.Root3D.activeSelf);
		// Picking the unowned sniper disables its button and shows buy. The owned pistol moves
		// from equip to armed.
		Assert.False(sniper.button.interactable);
		Assert.True(sniper.buy.activeSelf);
		Assert.True(pistol.armed.activeSelf && !pistol.buy.activeSelf && !pistol.equip.activeSelf);
		// The 3D preview shows the weapon's mesh, not the hands.
		Assert.False(sniper.weapon.transform.Find("hand_bone_mesh").gameObject.activeSelf);
		Assert.True(sniper.weapon.transform.Find("weapon_bone_mesh").gameObject.activeSelf);
	}

	[Fact]
	public void OfflineTheShopOpensInOfflineMode()
	{
		// ToShow[0] is treated as the shop panel and ToHide[0] as the main menu panel.
		GameObject shop = Menu.Shop.ToShow[0], main = Menu.Shop.ToHide[0];

		Menu.Shop.EnterShop();
		// The loader shows at once. Offline mode replaces it only after 1.1 seconds have run.
		Assert.True(Menu.Loader.activeSelf);
		Run(1.1f);

		Assert.True(Menu.Shop.OfflineMode.activeSelf);
		Assert.True(shop.activeSelf);
		Assert.False(main.activeSelf);

		Menu.Shop.ExitShop();
		Assert.False(shop.activeSelf);
		Assert.True(main.activeSelf);
	}

	[Fact]
	public void OnlineTheStoreDoesNotLoadWithoutThePublisherKey()
	{
		// Online, the store load fails on the hash check and the failure is logged.
		Online();

		Menu.Shop.EnterShop();
		Run(2f);

		Assert.Contains("ShopManager Hash problem", Log);
		// After the failure the loader is hidden, the shop is not marked loaded, and its panel
		// stays closed.
		Assert.False(Menu.Loader.activeSelf);
		Assert.False(ShopManager.GetInstance().Loaded);
		Assert.False(Menu.Shop.ToShow[0].activeSelf);

		// The failed load has stopped: a minute on, another loader stays up.
		Run(60f);
		Menu.PlayServices.ShowLoader("Receiving player data...");
		Engine.Frame(Frame);
		Assert.True(Menu.Loader.activeSelf);
	}

	[Fact]
	public void PurchasesNeedTheInternetAndTheStoreRefuses()
	{
		// Offline, Purchase shows the no-internet message without raising the loader.
		ShopManager.GetInstance().Purchase("weapon_sr_l96a1");
		Assert.Equal("No internet connection!", AndroidMessage.Shown[AndroidMessage.Shown.Count - 1].title);
		Assert.False(Menu.Loader.activeSelf);

		Online();
		// Online, the purchase reaches billing, which refuses it. The loader text stays on the
		// purchase message and the item remains unowned.
		ShopManager.GetInstance().Purchase("weapon_sr_l96a1");

		Assert.Contains("Analytics event App Licensing problem ", Log);
		Assert.Contains("Billing: purchase of weapon_sr_l96a1 refused, no payment can be made", Log);
		Assert.Equal("Purchase process...", PlayServices.GetInstance().LoaderText.text);
		Assert.False(ShopManager.GetInstance().CheckIAP("weapon_sr_l96a1"));
	}

	[Fact]
	public void CheckIAPTrustsTheStoreAndCatchesCheats()
	{
		// The default weapons and the iron scope count as owned with no record. The sniper does
		// not.
		ShopManager shop = ShopManager.GetInstance();
		Assert.True(shop.CheckIAP("defaultHeavyWeapon"));
		Assert.True(shop.CheckIAP("scope_iron"));
		Assert.False(shop.CheckIAP("weapon_sr_l96a1"));

		// Offline, before the store loads, a purchase recorded on the device counts.
		PlayerDataManager.SetOfflinePurchase("weapon_sr_l96a1", true);
		Assert.True(shop.CheckIAP("weapon_sr_l96a1"));
		Online();
		// Online, while the store is not loaded, the device record no longer counts.
		Assert.False(shop.CheckIAP("weapon_sr_l96a1"));

		// With the store loaded (as only the publisher's key allows), a purchase with a real order id is
		// recorded on the device; a record the store does not back is cheating, and wipes the player.
		shop.Loaded = true;
		AndroidInAppPurchaseManager.Instance.inventory.purchases.Add(new GooglePurchaseTemplate { SKU = "weapon_smg_mp5", orderId = "GPA.1234-5678-9012-34567" });
		Assert.True(shop.CheckIAP("weapon_smg_mp5"));
		Assert.True(PlayerDataManager.GetOfflinePurchase("weapon_smg_mp5"));

		// XP is set first so the cheating wipe can be seen dropping it to 0.
		PlayerDataManager.XP = 5000;
		AndroidInAppPurchaseManager.Instance.inventory.purchases[0].orderId = "forged";
		Assert.False(shop.CheckIAP("weapon_smg_mp5"));
		Assert.Equal("Cheater!", AndroidMessage.Shown[AndroidMessage.Shown.Count - 1].title);
		Assert.Equal(0, PlayerDataManager.XP);
		Assert.False(PlayerDataManager.GetOfflinePurchase("weapon_smg_mp5"));
	}
}
