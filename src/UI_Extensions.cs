using UnityEngine;

/// <summary>
/// Extension methods on Transform used by the views' code.
/// </summary>
public static class UI_Extensions
{
	public static void LocalPositionX(this Transform trans, float x)
	{
		Vector3 pos = trans.localPosition;
		trans.localPosition = new Vector3(x, pos.y, pos.z);
	}

	public static void LocalPositionY(this Transform trans, float y)
	{
		Vector3 pos = trans.localPosition;
		trans.localPosition = new Vector3(pos.x, y, pos.z);
	}

	public static void LocalPositionZ(this Transform trans, float z)
	{
		Vector3 pos = trans.localPosition;
		trans.localPosition = new Vector3(pos.x, pos.y, z);
	}

	/// <summary>
	/// The first T on the object or under it, hidden objects included.
	/// </summary>
	public static T FindComponent<T>(this Transform trans) where T : Component
	{
		T[] found = trans.GetComponentsInChildren<T>(true);
		return found.Length > 0 ? found[0] : null;
	}
}
