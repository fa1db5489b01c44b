using System;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Text helpers: Base64 of UTF-8 text, and \uXXXX escapes turned back into characters.
/// </summary>
public static class DGMisc
{
	public static string EncodeBase64(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
	}

	public static string DecodeBase64(string base64)
	{
		return Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? string.Empty));
	}

	public static string DecodeEncodedNonAsciiCharacters(string value)
	{
		if (value == null)
			return string.Empty;
		return Regex.Replace(value, @"\\u(?<Value>[a-fA-F0-9]{4})",
			m => ((char)int.Parse(m.Groups["Value"].Value, System.Globalization.NumberStyles.HexNumber)).ToString());
	}
}
