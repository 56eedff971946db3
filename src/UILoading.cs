using System;

/// <summary>
/// The loading screen (view UI/UILoading) that covers the screen while the game changes scenes.
/// GlobalVars.IsLoading is set while it shows.
/// </summary>
public static class UILoading
{
	private static Action m_hideCallback;

	private static UIWindow Window
	{
		get { return UIWindowManager.Singleton.CreateWindow<UIWindow>("UILoading"); }
	}

	/// <summary>
	/// onShown runs once the screen has covered everything, delay seconds later; hideCallback runs
	/// at the next HideLoading.
	/// </summary>
	public static void ShowLoading(Action onShown = null, float delay = 0.3f, Action hideCallback = null)
	{
		GlobalVars.IsLoading = true;
		m_hideCallback = hideCallback;
		Window.ShowWindow();
		if (onShown != null)
			Timer.AddDelayFunc(delay, onShown, false);
	}

	public static void HideLoading(Action onHidden = null)
	{
		GlobalVars.IsLoading = false;
		Window.HideWindow();
		Action hideCallback = m_hideCallback;
		m_hideCallback = null;
		if (hideCallback != null)
			hideCallback();
		if (onHidden != null)
			onHidden();
	}
}
