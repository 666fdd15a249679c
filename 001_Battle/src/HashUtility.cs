/*
 * Reads a file through a stream into an MD5 digest, and renders that digest or any byte array as
 * lowercase hexadecimal text, two characters per byte.
 */
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

public static class HashUtility
{
	public static string MD5 (string path)
	{
		using (var fileStream = new FileStream (path, FileMode.Open, FileAccess.Read)) {
			HashAlgorithm hashAlgorithm = new MD5CryptoServiceProvider ();
			byte[] hash = hashAlgorithm.ComputeHash(fileStream);

			return ToHex (hash);
		}
	}

	/// <summary>
	/// Hash型バイト配列を16進数の文字列に変換
	/// </summary>
	public static string ToHex (this byte[] bytes)
	{
		char[] c = new char[bytes.Length * 2];

		int i = 0;
		for(int j = 0; i < bytes.Length; ++i, ++j)
		{
			byte b = (byte)(bytes[i] >> 4);
			// Nibbles 0 to 9 add 0x30 to give '0' to '9', and nibbles 10 to 15 add 0x57 to give
			// 'a' to 'f'; e.g. byte 0xA3 gives "a3".
			c[j] = (char)(b > 9 ?  b + 0x37 + 0x20 : b + 0x30);
			
			b = (byte)(bytes[i] & 0x0F);
			c[++j] = (char)(b > 9 ?  b + 0x37 + 0x20 : b + 0x30);
		}
		
		return new string(c);
	}
}
