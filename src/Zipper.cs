/*
 * Turns text into its gzipped UTF-8 bytes written as Base64, and turns such a string back into the
 * text; the two methods share no state.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// Zipped text: the UTF-8 text gzipped and written as Base64, and back.
/// </summary>
public static class Zipper
{
	public static string ZipString(string text)
	{
		byte[] raw = Encoding.UTF8.GetBytes(text);
		using (var output = new MemoryStream())
		{
			// The gzip stream is disposed before ToArray so that it writes its last compressed
			// block; reading the buffer earlier would give a cut-off stream.
			using (var gzip = new GZipStream(output, CompressionMode.Compress))
				gzip.Write(raw, 0, raw.Length);
			return Convert.ToBase64String(output.ToArray());
		}
	}

	public static string UnzipString(string zipped)
	{
		using (var input = new MemoryStream(Convert.FromBase64String(zipped)))
		using (var gzip = new GZipStream(input, CompressionMode.Decompress))
		using (var reader = new StreamReader(gzip, Encoding.UTF8))
			return reader.ReadToEnd();
	}
}
