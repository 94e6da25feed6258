using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Keyed, reversible encryption for the in-memory copies of gold, diamonds and the classic stats.
/// Despite the name it is AES; the key string is turned into an AES key by its MD5 hash.
/// </summary>
public static class MD5Hash
{
	/// <summary>
	/// A fresh random key, made once per run.
	/// </summary>
	public static string GenerateKey()
	{
		return Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
	}

	/// <summary>
	/// The result holds a random IV before the ciphertext, so equal texts encrypt differently.
	/// </summary>
	public static string MD5Encrypt(string text, string key)
	{
		using (Aes aes = Create(key))
		{
			byte[] iv = aes.IV;
			List<byte> all = new List<byte>(iv);
			all.AddRange(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv));
			return Convert.ToBase64String(all.ToArray());
		}
	}

	/// <summary>
	/// With another key it throws CryptographicException or gives garbage.
	/// </summary>
	public static string MD5Decrypt(string text, string key)
	{
		using (Aes aes = Create(key))
		{
			byte[] all = Convert.FromBase64String(text);
			int ivLength = aes.IV.Length;
			return Encoding.UTF8.GetString(aes.DecryptCbc(all.AsSpan(ivLength), all.AsSpan(0, ivLength)));
		}
	}

	static Aes Create(string key)
	{
		Aes aes = Aes.Create();
		aes.Key = MD5.HashData(Encoding.UTF8.GetBytes(key));
		return aes;
	}
}
