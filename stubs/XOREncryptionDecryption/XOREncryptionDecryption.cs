// Replacement for the small outside XOR utility that Helpers.Encrypt/Decrypt call: each character
// is XORed with the key's characters in turn, so decoding is the same step as encoding.
using System.Text;

namespace XOREncryptionDecryption
{
	public static class XOREncryptionDecryption
	{
		public static string Encode(string text, string key)
		{
			StringBuilder result = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
				result.Append((char)(text[i] ^ key[i % key.Length]));
			return result.ToString();
		}

		public static string Decode(string text, string key) { return Encode(text, key); }
	}
}
