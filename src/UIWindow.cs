using System;
using UnityEngine;

/// <summary>
/// Base of every window. The window's view (UI/prefabName) is mUIObject; UIWindowManager creates
/// it hidden and calls OnCreate once. Show and hide callbacks set with SetShowWindowCallback and
/// SetHideWindowCallback run once, at the next show or hide.
/// </summary>
public class UIWindow
{
	public GameObject mUIObject;
	public string prefabName;
	private Action m_showCallback;
	private Action m_hideCallback;

	public bool Visible
	{
		get { return mUIObject != null && mUIObject.activeSelf; }
	}

	public Camera CurCamera
	{
		get { return UIWindowManager.Singleton.CurCamera; }
	}

	public virtual void OnCreate()
	{
	}

	public virtual void OnShow()
	{
	}

	public virtual void OnHide()
	{
	}

	public virtual void OnUpdate()
	{
	}

	/// <summary>
	/// Runs when the window is closed, not merely hidden: see HideWindow and State.ClosePopUpWindow.
	/// </summary>
	public virtual void OnCloseWindow()
	{
	}

	public T GetChildComponent<T>(string name) where T : Component
	{
		return UIToolkits.FindComponent<T>(mUIObject.transform, name);
	}

	public void AddChildComponentMouseClick(string name, Action func)
	{
		UIToolkits.AddChildComponentMouseClick(GetChildComponent<Transform>(name).gameObject, func);
	}

	public void SetShowWindowCallback(Action callback)
	{
		m_showCallback = callback;
	}

	public void SetHideWindowCallback(Action callback)
	{
		m_hideCallback = callback;
	}

	public void ShowWindow(Action callback = null)
	{
		mUIObject.SetActive(true);
		OnShow();
		Action showCallback = m_showCallback;
		m_showCallback = null;
		if (showCallback != null)
			showCallback();
		if (callback != null)
			callback();
	}

	/// <summary>
	/// A hidden window ignores this. With bCloseWindow the window is also closed (OnCloseWindow)
	/// after its hide callback.
	/// </summary>
	public void HideWindow(bool bCloseWindow = false)
	{
		if (!Visible)
			return;
		mUIObject.SetActive(false);
		OnHide();
		Action hideCallback = m_hideCallback;
		m_hideCallback = null;
		if (hideCallback != null)
			hideCallback();
		if (bCloseWindow)
			OnCloseWindow();
	}

	public void EnableColliders(bool enable)
	{
		foreach (Collider collider in mUIObject.GetComponentsInChildren<Collider>(true))
			collider.enabled = enable;
	}
}
