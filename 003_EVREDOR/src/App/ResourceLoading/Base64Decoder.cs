/*
 * Decodes Base64 text into a string, reading its bytes as UTF-16 little-endian.
 */
namespace App.ResourceLoading {
    internal partial class Base64Decoder {
        internal static string DecodeBase64ToText(string base64) {
            // Malformed Base64 input throws a FormatException here.
            byte[] bytes = System.Convert.FromBase64String(base64);
            return System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length);
        }
    }
}
