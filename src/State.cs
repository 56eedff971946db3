using System.Collections.Generic;

/// <summary>
/// Base of the application's states. It keeps the pop-up stack: one pop-up window, with
/// sub-windows shown over it; the top one is closed first, so closing a sub-window returns to the
/// pop-up under it.
/// </summary>
public class State
{
	protected UIWindow m_popUpWindow;
	private List<UIWindow> m_subWindows = new List<UIWindow>();

	public bool Created { get; private set; }

	/// <summary>
	/// Runs once, when the application first enters the state.
	/// </summary>
	public virtual void OnCreate()
	{
		Created = true;
	}

	public virtual void DoInitState()
	{
	}

	public virtual void DoDeInitState()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void FixedUpdate()
	{
	}

	public virtual void OnBackKey()
	{
	}

	public virtual void PopUpStageInfo()
	{
	}

	public UIWindow GetPopUpWindow()
	{
		return m_subWindows.Count > 0 ? m_subWindows[m_subWindows.Count - 1] : m_popUpWindow;
	}

	/// <summary>
	/// Closes whatever is up (sub-windows included) and shows pWindow as the pop-up.
	/// </summary>
	public virtual void PopUpWindow(UIWindow pWindow)
	{
		m_subWindows.Remove(pWindow);
		while (GetPopUpWindow() != null && GetPopUpWindow() != pWindow)
			CloseTop(true, true);
		m_popUpWindow = pWindow;
		pWindow.ShowWindow();
	}

	public void PopUpSubWindow(UIWindow pWindow)
	{
		m_subWindows.Remove(pWindow);
		m_subWindows.Add(pWindow);
		pWindow.ShowWindow();
	}

	/// <summary>
	/// Hides the top window. bClose also closes it (OnCloseWindow), after the hide when
	/// bCloseAfterHide is set, else before it. Returns false when nothing is up.
	/// </summary>
	public virtual bool ClosePopUpWindow(bool bClose = true, bool bCloseAfterHide = true)
	{
		return CloseTop(bClose, bCloseAfterHide);
	}

	private bool CloseTop(bool bClose, bool bCloseAfterHide)
	{
		UIWindow window = GetPopUpWindow();
		if (window == null)
			return false;
		if (m_subWindows.Count > 0)
			m_subWindows.RemoveAt(m_subWindows.Count - 1);
		else
			m_popUpWindow = null;
		if (bClose && !bCloseAfterHide)
			window.OnCloseWindow();
		window.HideWindow(bClose && bCloseAfterHide);
		return true;
	}
}
