using UnityEngine;

public static class WindowHelper
{
	/// <summary>
	/// Shows the window's "Loading" child while its data loads and hides it after.
	/// </summary>
	public static void LoadingData(UIWindow window, bool loading)
	{
		Transform indicator = window.GetChildComponent<Transform>("Loading");
		if (indicator != null)
			indicator.gameObject.SetActive(loading);
	}
}
