/*
 * Shop button that, when pressed, asks in a native dialog whether to buy its configured product
 * and, on YES, starts the in-app purchase; a successful purchase is passed by product id to
 * ShopController.ConsumeProduct.
 */
using UnityEngine;

public class ShopButtons : MonoBehaviour 
{
	public PluginsConfiguration.ShopItems product;

	private void OnPress(bool pressed)
	{
		if(pressed)		
		{
			MobileNativeDialog dialog = new MobileNativeDialog(PluginsConfiguration.shopProductsTitle[product], PluginsConfiguration.shopProductsDescription[product]);
			dialog.addEventListener("complete", OnDialogClose);
		}
	}

	private void OnDialogClose(UnionAssets.FLE.CEvent e)
	{
		e.dispatcher.removeEventListener("complete", OnDialogClose);
		switch((MNDialogResult)e.data)
		{
		  case MNDialogResult.YES:
			BuyProduct();
			break;
		  case MNDialogResult.NO:
			Debug.Log("Nobuttonpressed");
			break;
		}
	}

	private void BuyProduct()
	{
        // The unlock-level item is bought as consumable and every other item as non-consumable,
        // both by their Android product id.
        if (product == PluginsConfiguration.ShopItems.unlockLevel)
        {
            IAP.purchaseConsumableProduct(PluginsConfiguration.shopProductsAndroid[product], OnPurchaseCompleted);
        }
        else
        {
            IAP.purchaseNonconsumableProduct(PluginsConfiguration.shopProductsAndroid[product], OnPurchaseCompleted);
        }
	}

	private void OnPurchaseCompleted(bool succeded, string product)
	{
		if(succeded)
			ShopController.instance.ConsumeProduct(product);
	}
}
