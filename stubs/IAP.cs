// Stand-in for the in-app purchase plug-in (a billing service): every purchase answers unpaid.
// Only a test's own call may make it answer paid; what was bought then comes back on restore.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IAP
{
	internal static bool answerPaid;
	static readonly List<string> owned = new List<string>();

	public static void purchaseConsumableProduct(string productId, Action<bool, string> completion)
	{
		Purchase("consumable", productId, completion);
	}

	public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completion)
	{
		if (answerPaid && !owned.Contains(productId)) owned.Add(productId);
		Purchase("non-consumable", productId, completion);
	}

	static void Purchase(string kind, string productId, Action<bool, string> completion)
	{
		Debug.Log("Store: buy " + kind + " " + productId + (answerPaid ? ": paid" : ": not paid"));
		completion(answerPaid, productId);
	}

	/// <summary>Hands back each non-consumable product bought before.</summary>
	public static void restorePurchases(Action<bool, string> completion)
	{
		Debug.Log("Store: restore " + owned.Count + " product(s)");
		foreach (string productId in owned.ToArray())
			completion(true, productId);
	}
}
