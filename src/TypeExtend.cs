using System;
using System.Globalization;

public static class TypeExtend
{
	/// <summary>
	/// The value as a whole number (an enum its number); 0 when it is not one (e.g. empty input).
	/// </summary>
	public static int ToInt(this object value)
	{
		if (value is Enum)
			return Convert.ToInt32(value);
		int result;
		int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
		return result;
	}
}
