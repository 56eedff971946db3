using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates windows from their views (Resources "UI/" + prefab name) under the anchors of the root
/// UI (StartObjects/NGUIRootUI) and keeps one window per prefab name.
/// </summary>
public class UIWindowManager
{
	public enum Anchor { Top, Center }

	private static UIWindowManager m_singleton;
	private Dictionary<string, UIWindow> m_windows = new Dictionary<string, UIWindow>();

	/// <summary>
	/// Indexed by Anchor: the anchors of the UI camera and of the game camera.
	/// </summary>
	public GameObject[] UIAnchorObject;
	public GameObject[] GameAnchorObject;
	public Camera CurCamera;

	public static UIWindowManager Singleton
	{
		get
		{
			if (m_singleton == null)
				m_singleton = new UIWindowManager();
			return m_singleton;
		}
	}

	private UIWindowManager()
	{
		Transform root = GameObject.Find("NGUIRootUI").transform;
		CurCamera = root.Find("Camera").GetComponent<Camera>();
		UIAnchorObject = FindAnchors(root);
		GameAnchorObject = FindAnchors(root.Find("GameCamera"));
	}

	private static GameObject[] FindAnchors(Transform parent)
	{
		string[] names = Enum.GetNames(typeof(Anchor));
		GameObject[] anchors = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++)
			anchors[i] = parent.Find(names[i] + "Anchor").gameObject;
		return anchors;
	}

	public T CreateWindow<T>() where T : UIWindow, new()
	{
		return CreateWindow<T>(typeof(T).Name);
	}

	/// <summary>
	/// Returns the window already made for this prefab name, if any. bShow shows a new window at
	/// once; bCache false makes a window that is neither kept nor updated here.
	/// </summary>
	public T CreateWindow<T>(string prefabName, Anchor anchor = Anchor.Center, bool bShow = false, bool bCache = true) where T : UIWindow, new()
	{
		UIWindow window;
		if (bCache && m_windows.TryGetValue(prefabName, out window))
			return (T)window;
		T newWindow = new T();
		newWindow.prefabName = prefabName;
		GameObject view = UnityEngine.Object.Instantiate(Resources.Load("UI/" + prefabName)) as GameObject;
		view.name = prefabName;
		view.SetActive(false);
		view.transform.parent = UIAnchorObject[(int)anchor].transform;
		view.transform.localPosition = Vector3.zero;
		view.transform.localScale = Vector3.one;
		newWindow.mUIObject = view;
		if (bCache)
			m_windows[prefabName] = newWindow;
		newWindow.OnCreate();
		if (bShow)
			newWindow.ShowWindow();
		return newWindow;
	}

	public T GetUIWindow<T>() where T : UIWindow, new()
	{
		return CreateWindow<T>();
	}

	public bool IsVisible<T>() where T : UIWindow
	{
		return IsVisible(typeof(T).Name);
	}

	public bool IsVisible(string prefabName)
	{
		UIWindow window;
		return m_windows.TryGetValue(prefabName, out window) && window.Visible;
	}

	public void DestroyWindow(UIWindow window)
	{
		m_windows.Remove(window.prefabName);
		UnityEngine.Object.Destroy(window.mUIObject);
	}

	/// <summary>
	/// Called every frame by the application: OnUpdate of each visible window.
	/// </summary>
	public void Update()
	{
		foreach (UIWindow window in new List<UIWindow>(m_windows.Values))
		{
			if (window.Visible)
				window.OnUpdate();
		}
	}
}
