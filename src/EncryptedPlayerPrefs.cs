/*
 * Stores strings and ints in PlayerPrefs under the key with "enc_" in front. Values go through
 * DGCipher.EncryptParam when written and DGCipher.DecryptParam when read, and ints are kept as
 * their decimal text.
 */
using UnityEngine;

/// <summary>
/// PlayerPrefs whose values are stored encrypted under a prefixed key.
/// </summary>
public static class EncryptedPlayerPrefs
{
	const string Prefix = "enc_";

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(Prefix + key, DGCipher.EncryptParam(value));
	}

	public static string GetString(string key, string defaultValue = "")
	{
		string stored = PlayerPrefs.GetString(Prefix + key, string.Empty);
		// A missing key reads back as empty and returns defaultValue without being decrypted.
		return stored == string.Empty ? defaultValue : DGCipher.DecryptParam(stored);
	}

	public static void SetInt(string key, int value)
	{
		SetString(key, value.ToString());
	}

	public static int GetInt(string key, int defaultValue = 0)
	{
		int value;
		// Missing or unparsable text gives defaultValue.
		return int.TryParse(GetString(key), out value) ? value : defaultValue;
	}
}
