using UnityEngine;

/// <summary>
/// A behaviour with one instance: Instance makes it on first use, on a new GameObject named after
/// the type (so SDK answers sent to that name reach it).
/// </summary>
public class MBSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_instance;

	public static T Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = new GameObject(typeof(T).Name).AddComponent<T>();
			return m_instance;
		}
	}
}
