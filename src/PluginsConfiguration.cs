/*
 * Maps each shop item to its display title, its description and an id for each of two stores, in
 * four static dictionaries keyed by the same enum. ShopController.ConsumeProduct(string) compares
 * an id with both id maps to find the item.
 */
using System.Collections.Generic;

/// <summary>
/// Names and store ids of the shop's products.
/// </summary>
public static class PluginsConfiguration
{
	/// <summary>
	/// A new item needs an entry in both id dictionaries. ShopController indexes both for every
	/// enum value, and a missing key throws.
	/// </summary>
	public enum ShopItems
	{
		unlockLevel,
		protection
	}

	public static Dictionary<ShopItems, string> shopProductsTitle = new Dictionary<ShopItems, string>
	{
		{ ShopItems.unlockLevel, "Unlock All Levels" },
		{ ShopItems.protection, "Crash Protection" }
	};

	public static Dictionary<ShopItems, string> shopProductsDescription = new Dictionary<ShopItems, string>
	{
		{ ShopItems.unlockLevel, "Unlock every level for every car." },
		{ ShopItems.protection, "Continue after every crash." }
	};

	public static Dictionary<ShopItems, string> shopProductsIOS = new Dictionary<ShopItems, string>
	{
		{ ShopItems.unlockLevel, "ios.unlocklevels" },
		{ ShopItems.protection, "ios.protection" }
	};

	public static Dictionary<ShopItems, string> shopProductsAndroid = new Dictionary<ShopItems, string>
	{
		{ ShopItems.unlockLevel, "android.unlocklevels" },
		{ ShopItems.protection, "android.protection" }
	};
}
