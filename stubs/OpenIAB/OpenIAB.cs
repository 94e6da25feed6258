// Stand-in for the OpenIAB in-app billing plugin: the store answers every purchase as not paid;
// only a test's own call to OpenIAB.TestHookAnswerPaid makes it answer paid.
using System.Collections.Generic;
using UnityEngine;

public static class OpenIAB
{
	static bool answerPaid;
	static readonly List<string> inventory = new List<string>();

	/// <summary>Tests only: later purchases are answered paid (true) or not paid (false); past purchases are forgotten.</summary>
	public static void TestHookAnswerPaid(bool paid)
	{
		answerPaid = paid;
		inventory.Clear();
	}

	/// <summary>True when paid. A paid product stays owned (and cannot be bought again) until consumed.</summary>
	public static bool PurchaseProduct(string sku)
	{
		bool paid = answerPaid && !inventory.Contains(sku);
		Debug.Log("[billing] " + sku + (paid ? ": paid" : ": not paid"));
		if (paid) inventory.Add(sku);
		return paid;
	}

	public static void ConsumeProduct(string sku)
	{
		inventory.Remove(sku);
	}

	/// <summary>The products paid for and not consumed.</summary>
	public static List<string> QueryInventory()
	{
		return new List<string>(inventory);
	}
}
