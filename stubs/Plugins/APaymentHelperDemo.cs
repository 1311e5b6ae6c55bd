// Stands in for APaymentHelperDemo, the payment and sign-in SDK helper: sign-in as PANDA_USER, payment never paid.
using System;
using UnityEngine;

public class APaymentHelperDemo : MonoBehaviour
{
	// Only a test's own code sets this; nothing in the game or the start can.
	public static bool testPaid;

	SDKListener listener;

	public void setListener(SDKListener l) { listener = l; }

	public void OnLogin()
	{
		string id = Environment.GetEnvironmentVariable("PANDA_USER");
		listener.ResSDK(0, string.IsNullOrEmpty(id) ? "guest" : id);
	}

	// Logging out returns to the SDK's sign-in, which completes with the account signed in.
	public void OnLogout() { OnLogin(); }

	public void OnExit() { Application.Quit(); }

	public void OnSDKPay(int productIdx, string productId, int price, string recKey)
	{
		Debug.Log("SDK pay " + productId + " price " + price + (testPaid ? ": paid" : ": unpaid"));
		if (testPaid) listener.ResSDK(4, "ORDER_" + recKey);
		else listener.ResSDK(5, string.Empty);
	}
}
