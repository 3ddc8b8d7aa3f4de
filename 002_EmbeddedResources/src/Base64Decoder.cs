/*
 * Decodes Base64 text into a string by reading its bytes as UTF-16 little-endian.
 */
using System;
using System.Text;

namespace EmbeddedResources
{
	internal partial class Base64Decoder
	{
		internal static string DecodeBase64(string base64)
		{
			// Input that is not valid Base64 throws FormatException here.
			byte[] bytes = Convert.FromBase64String(base64);

			return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
		}
	}
}
