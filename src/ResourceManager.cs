using UnityEngine;

public class ResourceManager
{
	private static ResourceManager m_singleton;

	public static ResourceManager Singleton
	{
		get
		{
			if (m_singleton == null)
				m_singleton = new ResourceManager();
			return m_singleton;
		}
	}

	/// <summary>
	/// The text of the Resources text file; empty when there is none.
	/// </summary>
	public string LoadTextFile(string fileName)
	{
		TextAsset text = Resources.Load(fileName) as TextAsset;
		return text == null ? string.Empty : text.text;
	}
}
