/*
 * A PayImplement that does nothing: every method body is empty, init always reports InitSuccess,
 * prices are empty and IsShowWaitUI returns true.
 */
using UnityEngine;

public class YingYongBaoBinding : MonoBehaviour, PayImplement
{
	public YingYongBaoBinding ()
	{
		
	}

	public void AddProduct (string productID)
	{
		
	}

	public PayImplementState GetInitState ()
	{
		return PayImplementState.InitSuccess;
	}

	public string GetProductPrice (string productID)
	{
		return string.Empty;
	}

	public void InitPayment ()
	{
		
	}

	public bool IsShowWaitUI ()
	{
		return true;
	}

	/// <summary>
	/// Implemented explicitly, so Purchase is reachable only through a PayImplement reference.
	/// </summary>
	void PayImplement.Purchase (string productID, PurchaseMethod payType, string sdkPayType)
	{
		
	}

	void PayImplement.RestorePurchases ()
	{
		
	}

	void PayImplement.RenewSubscriptions ()
	{
		
	}
}
