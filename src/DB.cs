/*
 * Wraps PlayerPrefs as a static key-value store. Keys registered through InitEncryptionField are
 * routed to ObscuredPrefs for scalar reads, writes, HasKey and deletes, while all other keys and
 * every array or vector value go to plain PlayerPrefs. Arrays are stored as one string, joined
 * with '|' for numbers and bools or with a chosen separator for strings, and split back on read.
 * Each setter records its key in an index list that is saved under "_GameKeys" and read back when
 * the class loads. The float and string getters, and the int and long getters that take a default,
 * copy a protected value found only in plain PlayerPrefs into ObscuredPrefs before reading it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;

public class DB
{
	/// <summary>
	/// Names of the keys routed to ObscuredPrefs. Only InitEncryptionField fills it, and every
	/// scalar getter, setter, HasKey and DeleteKey looks names up in it with a linear Contains.
	/// </summary>
	static List<string> m_encryptionField = new List<string>();
	/// <summary>
	/// Runs when the class loads, so the index saved by an earlier session is in memory before any
	/// write. The ',' separator matches the one AddGameKey uses when it saves the list.
	/// </summary>
	static List<string> m_gameKeys = new List<string>(GetStringArray("_GameKeys", ','));
	
	/// <summary>
	/// Call before any read or write, otherwise protected keys are read and written through plain
	/// PlayerPrefs. Repeated calls append duplicates to the protected list, which Contains tolerates.
	/// </summary>
	public static void InitEncryptionField(string[] fields)
	{
		m_encryptionField.AddRange(fields);
        // Only names not already indexed are appended, so a key already saved in a past session is
        // not listed twice. The new names stay in memory until the next AddGameKey of a new key
        // saves the whole list.
        m_gameKeys.AddRange(Array.FindAll(fields, field => !m_gameKeys.Contains(field)));
	}
	
	/// <summary>
	/// Every write of a new key rewrites the "_GameKeys" index (read back when the class loads) as one
	/// comma-joined string, so a key containing a comma would split into two entries when read back.
	/// </summary>
	static void AddGameKey(string key) {
		if(m_gameKeys.Contains(key)) {
			return;
		}
		m_gameKeys.Add(key);
		// The first save reaches AddGameKey("_GameKeys") through SetStringArray, which adds the
		// index's own name. The nested call then stops at the Contains check, so the recursion
		// ends after one level.
		SetStringArray("_GameKeys", ',', m_gameKeys.ToArray());
	}
	
	static void RemoveGameKey(string key) {
		// Removing a key that is not listed changes nothing, but the index is still written back.
		m_gameKeys.Remove(key);
		SetStringArray("_GameKeys", ',', m_gameKeys.ToArray());
	}
	
	public static int GetInt(string key)
	{
		// Unlike GetFloat and GetString, this does not copy a plain PlayerPrefs value into
		// ObscuredPrefs first.
		if(m_encryptionField.Contains(key)) {
			return ObscuredPrefs.GetInt(key);
		}		
		return PlayerPrefs.GetInt(key);
	}

	public static long GetLong(string key)
	{
		if(m_encryptionField.Contains(key)) {
			return ObscuredPrefs.GetLong(key);
		}
	    // Non-protected longs are kept as strings because PlayerPrefs has no long type; a missing
	    // key reads as 0.
	    return Convert.ToInt64(PlayerPrefs.GetString(key, "0"));
	}
	
	public static bool SetVector3(string key, Vector3 vector) {
		return SetFloatArray(key, new float[] {vector.x, vector.y, vector.z});
	}
	
	public static Vector3 GetVector3(string key) {
		float[] v = GetFloatArray(key);
		// Fewer than three stored values yield Vector3.zero, including a missing key, which gives
		// an empty array. Values after the third are ignored.
		if(v.Length < 3) {
			return Vector3.zero;
		}
		else {
			return new Vector3(v[0], v[1], v[2]);
		}
	}
	
	public static bool SetBoolArray(string key, params bool[] boolArray)
	{
		// An empty array writes nothing and returns false, so the key stays missing. Arrays always
		// go to plain PlayerPrefs, even for a protected key. For example, {true, false} is stored
		// as "True|False".
		if(boolArray.Length==0)
			return false;
		AddGameKey(key);
		
		StringBuilder sb = new StringBuilder();
		for(int i=0;i<boolArray.Length-1;i++){
			sb.Append(boolArray[i]).Append("|");
	   	}
		sb.Append(boolArray[boolArray.Length-1]);
		try {
			PlayerPrefs.SetString (key, sb.ToString());
		}catch(Exception) {
			return false;
		}		
		return true;
	}

	public static bool[] GetBoolArray(string key)
	{
		if(PlayerPrefs.HasKey(key)) {
			string[] temp = PlayerPrefs.GetString(key).Split('|');
			bool[] array = new bool[temp.Length];
			for(int i=0;i<temp.Length;++i) {
				// Convert.ToBoolean accepts "True" or "False" in any letter case and throws
				// FormatException on anything else.
				array[i] = Convert.ToBoolean(temp[i]);
			}
			return array;
		}
		return new bool[0];
	}
	
	public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize)
	{
		// A defaultSize below 1 becomes 1. A stored array is returned at its own length and is not
		// padded to defaultSize.
		if (defaultSize <= 1)
			defaultSize = 1;
		if(PlayerPrefs.HasKey(key)) {
			return GetBoolArray(key);
		}
		bool[] array = new bool[defaultSize];
		for(int i=0;i<defaultSize;++i) {
			array[i] = defaultValue;
		}
		return array;
	}
	
	public static bool SetIntArray(string key, params int[] intArray)
	{
		if(intArray.Length==0)
			return false;
		AddGameKey(key);
		
		StringBuilder sb = new StringBuilder();
		for(int i=0;i<intArray.Length-1;i++){
			sb.Append(intArray[i]).Append("|");
		}
		sb.Append(intArray[intArray.Length-1]);
		try {
			PlayerPrefs.SetString (key, sb.ToString());
		}
		catch(Exception) {
			return false;
		}
		return true;
	}

	public static int[] GetIntArray(string key)
	{
			if(PlayerPrefs.HasKey(key)) {
				string[] temp = PlayerPrefs.GetString(key).Split('|');
				int[] array = new int[temp.Length];
				for(int i=0;i<temp.Length;++i) {
					// Reverses SetIntArray: "3|5|7" becomes {3, 5, 7}. A piece that is not a
					// number makes Convert.ToInt32 throw.
					array[i] = Convert.ToInt32(temp[i]);
				}
				return array;
			}
		return new int[0];
	}
	
	public static int[] GetIntArray(string key, int defaultValue, int defaultSize) {
		if (defaultSize <= 1)
			defaultSize = 1;
		int[] iarray = null;
		if(PlayerPrefs.HasKey(key))
		{
			iarray = GetIntArray(key);
			// A shorter stored array is padded with zeros, not with defaultValue. For example, a
			// stored {4, 2} with defaultValue 9 and defaultSize 5 returns {4, 2, 0, 0, 0}. A
			// longer array is returned unchanged.
			if(iarray.Length<defaultSize){
				int[] newIT = new int[defaultSize];
				iarray.CopyTo (newIT, 0);
				iarray = newIT;
			}
			return iarray;
		}

		iarray = new int[defaultSize];
		for(int i=0;i<defaultSize;++i) {
			iarray[i] = defaultValue;
		}
		return iarray;
	}
	
	public static bool SetFloatArray(string key, params float[] floatArray)
	{
		if(floatArray.Length==0)
			return false;
		AddGameKey(key);
		
		StringBuilder sb = new StringBuilder();
		for(int i=0;i<floatArray.Length-1;i++){
			// InvariantCulture fixes the decimal point as '.', so 1.5f is written as "1.5" on
			// every device locale. GetFloatArray parses it back with the same culture.
			sb.Append(floatArray[i].ToString(CultureInfo.InvariantCulture)).Append("|");
		}
		sb.Append(floatArray[floatArray.Length-1].ToString(CultureInfo.InvariantCulture));
		
		try {
			PlayerPrefs.SetString (key, sb.ToString());
		}catch(Exception) {
			return false;
		}		
		return true;
	}
	
	public static float[] GetFloatArray(string key)
	{
		if(PlayerPrefs.HasKey(key)) {
			string[] temp = PlayerPrefs.GetString(key).Split('|');
			float[] array = new float[temp.Length];
			for(int i=0;i<temp.Length;++i) {
				array[i] = Convert.ToSingle(temp[i], CultureInfo.InvariantCulture);
			}
			return array;
		}
		return new float[0];
	}
	
	public static float[] GetFloatArray(string key, float defaultValue, int defaultSize) {
		if (defaultSize <= 1)
			defaultSize = 1;
		// As in the bool overload, a stored array is returned at its stored length without
		// padding.
		if(PlayerPrefs.HasKey(key)) {
			return GetFloatArray(key);
		}
		
		float[] array = new float[defaultSize];
		for(int i=0;i<defaultSize;++i) {
			array[i] = defaultValue;
		}
		return array;
	}	
	
	public static bool SetStringArray(string key, char separator, params string[] stringArray)
	{
		if(stringArray.Length==0)
			return false;
		AddGameKey(key);
		
		
		try {
			// Elements are not escaped, so an element that contains the separator comes back from
			// GetStringArray as two elements. With the default '\n', a multi-line string splits by
			// line.
			PlayerPrefs.SetString (key, string.Join (separator.ToString(), stringArray));
		}
		catch(Exception) {
			return false;
		}
			
		return true;
	}	
	
	public static bool SetStringArray(string key, params string[] stringArray)
	{
		return SetStringArray(key, '\n', stringArray);
	}	
	
	public static string[] GetStringArray(string key, char separator)
	{
		if(PlayerPrefs.HasKey(key)) {
			return PlayerPrefs.GetString(key).Split(separator);
		}
		return new string[0];
	}
	
	public static string[] GetStringArray(string key)
	{
		return GetStringArray(key, '\n');
	}
	
		public static string[] GetStringArray(string key, char separator, string defaultValue, int defaultSize)
		{
			if (defaultSize <= 1)
				defaultSize = 1;
			if(PlayerPrefs.HasKey(key)) {
				// A stored value is returned exactly as split, whatever defaultSize is.
				return PlayerPrefs.GetString(key).Split(separator);
			}
		    
		    string[] array = new string[defaultSize];
			for(int i=0;i<defaultSize;++i) {
				array[i] = defaultValue;
			}
			return array;
		}
		
		public static string[] GetStringArray(string key, string defaultValue, int defaultSize)
		{
			return GetStringArray(key, '\n', defaultValue, defaultSize);
		}
		
	/// <summary>
	/// Remove the specified key and value
	/// </summary>
	/// <param name="key">Key.</param>
	public static void DeleteKey (string key)
	{
		// The key leaves the index even if no value was stored. The value is then deleted only
		// from the store the key is routed to.
		RemoveGameKey(key);
		if(m_encryptionField.Contains(key)) {
			ObscuredPrefs.DeleteKey(key);
		}else{
			PlayerPrefs.DeleteKey(key);
		}
	}

	public static void DeleteAll ()
	{
       
		// PlayerPrefs.DeleteAll also erases the saved "_GameKeys" entry, so clearing the list
		// keeps memory and storage in step.
		m_gameKeys.Clear();
		PlayerPrefs.DeleteAll();
	}

	public static float GetFloat(string key)
	{
		if(m_encryptionField.Contains(key)) {
			// The copy runs once. Afterwards ObscuredPrefs.HasKey is true and the step is skipped.
			// The plain value is left in place.
			if(!ObscuredPrefs.HasKey(key) && PlayerPrefs.HasKey(key)) {
				ObscuredPrefs.SetFloat(key, PlayerPrefs.GetFloat(key));
			}
			return ObscuredPrefs.GetFloat(key);
		}		
		return PlayerPrefs.GetFloat(key);
	}

    public static float GetFloat(string key, float defaultValue)
    {
		// HasKey checks ObscuredPrefs for protected keys, so a value that only exists in plain
		// PlayerPrefs is checked too and migrated by the step inside.
		if(HasKey(key) || PlayerPrefs.HasKey(key)) {
			if(m_encryptionField.Contains(key)) {
				if(!ObscuredPrefs.HasKey(key) && PlayerPrefs.HasKey(key)) {
					ObscuredPrefs.SetFloat(key, PlayerPrefs.GetFloat(key));
				}
				return ObscuredPrefs.GetFloat(key, defaultValue);
			}
			else {
				return PlayerPrefs.GetFloat(key, defaultValue);
			}
		}
		return defaultValue;
    }

    public static int GetInt(string key, int defaultValue)
    {
		if(HasKey(key) || PlayerPrefs.HasKey(key)) {
			if(m_encryptionField.Contains(key)) {
				if(!ObscuredPrefs.HasKey(key) && PlayerPrefs.HasKey(key)) {
					ObscuredPrefs.SetInt(key, PlayerPrefs.GetInt(key));
				}
				return ObscuredPrefs.GetInt(key, defaultValue);
			}
			else {
				return PlayerPrefs.GetInt(key, defaultValue);
			}
		}
		return defaultValue;
    }

	public static long GetLong(string key, long defaultValue)
	{
		if(HasKey(key) || PlayerPrefs.HasKey(key)) {
			if(m_encryptionField.Contains(key)) {
				if(!ObscuredPrefs.HasKey(key) && PlayerPrefs.HasKey(key)) {
					// Plain longs are stored as text (see SetLong), so the value is parsed with
					// Convert.ToInt64 before it is copied.
					ObscuredPrefs.SetLong(key, Convert.ToInt64(PlayerPrefs.GetString(key)));
				}
				return ObscuredPrefs.GetLong(key, defaultValue);
			}
			else {
            return Convert.ToInt64(PlayerPrefs.GetString(key, defaultValue.ToString()));
			}
		}
		return defaultValue;
	}

    public static string GetString(string key)
    {
		if(m_encryptionField.Contains(key)) {
			if(!ObscuredPrefs.HasKey(key) && PlayerPrefs.HasKey(key)) {
				ObscuredPrefs.SetString(key, PlayerPrefs.GetString(key));
			}
			return ObscuredPrefs.GetString(key);
		}		
        return PlayerPrefs.GetString(key);
    }

    public static string GetString(string key, string defaultValue)
    {
		if(HasKey(key) || PlayerPrefs.HasKey(key)) {
			if(m_encryptionField.Contains(key)) {
				if(!ObscuredPrefs.HasKey(key) && PlayerPrefs.HasKey(key)) {
					ObscuredPrefs.SetString(key, PlayerPrefs.GetString(key));
				}
				// Reaching this line means ObscuredPrefs now holds the value, either from before
				// or through the copy above, so no default is needed.
				return ObscuredPrefs.GetString(key);
			}
			else {
				return PlayerPrefs.GetString(key, defaultValue);
			}
		}
		return defaultValue;
    }

	public static bool HasKey(string key)
	{
		// Looks only in the store the key is routed to.
		if(m_encryptionField.Contains(key)) {
			return ObscuredPrefs.HasKey(key);
		}
		return PlayerPrefs.HasKey(key);
	}

	public static void Save()
	{
	}

	public static void SetFloat(string key, float value)
	{
		AddGameKey(key);
		if(m_encryptionField.Contains(key)) {
			ObscuredPrefs.SetFloat(key, value);
		}else{
			PlayerPrefs.SetFloat(key, value);
		}
	}

    public static void SetInt(string key, int value)
    {
		AddGameKey(key);
		if(m_encryptionField.Contains(key)) {
			ObscuredPrefs.SetInt(key, value);
		}else{
			PlayerPrefs.SetInt(key, value);
		}
    }

	public static void SetLong(string key, long value)
	{
		// AddGameKey runs before the write, so the key is indexed even if the write throws.
		// Unprotected longs are written as decimal text, which is the form the Convert.ToInt64
		// reads in GetLong expect.
		AddGameKey(key);
		if(m_encryptionField.Contains(key)) {
            ObscuredPrefs.SetLong(key, value);
		}else{
            PlayerPrefs.SetString(key, value.ToString());
		}
	}

    public static void SetString(string key, string value)
    {
		AddGameKey(key);
		if(m_encryptionField.Contains(key)) {
			ObscuredPrefs.SetString(key, value);
		}else{
       		PlayerPrefs.SetString(key, value);
		}
    }
}
