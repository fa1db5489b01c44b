using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES encryption of request parameters and saved values, written as Base64; the game server holds the same key.
/// </summary>
public static class DGCipher
{
	static readonly byte[] _key = Encoding.UTF8.GetBytes("DGCipherKey16Byt");
	static readonly byte[] _iv = Encoding.UTF8.GetBytes("DGCipherIV16Byte");

	public static string EncryptParam(string text)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = _key;
			byte[] raw = Encoding.UTF8.GetBytes(text ?? string.Empty);
			return Convert.ToBase64String(aes.EncryptCbc(raw, _iv));
		}
	}

	public static string DecryptParam(string text)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = _key;
			return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), _iv));
		}
	}
}
