using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers for the views: find children by name, clicks, copies and screen positions.
/// </summary>
public static class UIToolkits
{
	/// <summary>
	/// The component T of the first object named name under parent (depth first, hidden objects
	/// included) that has one; null when there is none.
	/// </summary>
	public static T FindComponent<T>(Transform parent, string name) where T : Component
	{
		foreach (Transform child in parent)
		{
			T component = child.name == name ? child.GetComponent<T>() : null;
			if (component == null)
				component = FindComponent<T>(child, name);
			if (component != null)
				return component;
		}
		return null;
	}

	public static void FindComponents<T>(Transform parent, List<T> components) where T : Component
	{
		components.AddRange(parent.GetComponentsInChildren<T>(true));
	}

	/// <summary>
	/// A tap on the object (its collider) calls func.
	/// </summary>
	public static void AddChildComponentMouseClick(GameObject obj, Action func)
	{
		UIEventListener.Get(obj).onClick = delegate { func(); };
	}

	/// <summary>
	/// A copy of the object beside it: same parent, name, local position and scale.
	/// </summary>
	public static GameObject Instantiate(GameObject original)
	{
		GameObject copy = UnityEngine.Object.Instantiate(original);
		copy.name = original.name;
		copy.transform.parent = original.transform.parent;
		copy.transform.localPosition = original.transform.localPosition;
		copy.transform.localScale = original.transform.localScale;
		return copy;
	}

	public static Vector2 GetUIObjectScreenPos(Transform trans, Camera camera)
	{
		Vector3 pos = camera.WorldToScreenPoint(trans.position);
		return new Vector2(pos.x, pos.y);
	}
}
