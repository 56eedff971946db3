using System;
using System.IO;
using System.IO.Compression;
using System.Text;

public static class ZipHelper
{
	/// <summary>
	/// The UTF-8 text of gzip data given in base64.
	/// </summary>
	public static string GZipDecompressString(string base64)
	{
		using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String(base64)), CompressionMode.Decompress))
		using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
		{
			return reader.ReadToEnd();
		}
	}
}
