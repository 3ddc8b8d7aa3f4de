using System;
using System.Text;

namespace EmbeddedResources
{
	internal partial class Base64Decoder
	{
		internal static string DecodeBase64(string e)
		{
			byte[] t = Convert.FromBase64String(e);

			// Bytes are read as UTF-16 little-endian, so odd byte counts lose the last byte.
			return Encoding.Unicode.GetString(t, 0, t.Length);
		}
	}
}
