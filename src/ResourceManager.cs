using UnityEngine;

public class ResourceManager
{
	public static readonly ResourceManager Singleton = new ResourceManager();

	/// <summary>
	/// The text of the Resources text file; empty when there is none.
	/// </summary>
	public string LoadTextFile(string fileName)
	{
		TextAsset text = Resources.Load(fileName) as TextAsset;
		return text == null ? string.Empty : text.text;
	}
}
