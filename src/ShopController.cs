using UnityEngine;
using System;

/// <summary>
/// Gives the player what a purchase paid for. A product can be named by its item or by its store id.
/// </summary>
public class ShopController : SingletonBehaviour<ShopController>
{
	public void ConsumeProduct(PluginsConfiguration.ShopItems product)
	{
		switch (product)
		{
		  case PluginsConfiguration.ShopItems.unlockLevel:
			foreach (int[] carLevels in GameManager.instance.levelsUnlocked)
			{
				for (int i = 0; i < carLevels.Length; i++)
					carLevels[i] = 1;
			}
			break;
		  case PluginsConfiguration.ShopItems.protection:
			GameManager.instance.crashProtectionBought = true;
			break;
		}
	}

	/// <summary>
	/// An id of either store; an unknown id changes nothing.
	/// </summary>
	public void ConsumeProduct(string productId)
	{
		foreach (PluginsConfiguration.ShopItems product in Enum.GetValues(typeof(PluginsConfiguration.ShopItems)))
		{
			if (PluginsConfiguration.shopProductsIOS[product] == productId || PluginsConfiguration.shopProductsAndroid[product] == productId)
				ConsumeProduct(product);
		}
	}

	public void RestorePurchases()
	{
		IAP.restorePurchases(delegate(bool succes, string productId) { if (succes) { ConsumeProduct(productId); } });
	}
}
