/*
 * Encrypts and decrypts strings with Rijndael, using a key and IV derived from Password through
 * Rfc2898DeriveBytes and a fixed salt. Setting Password rebuilds the shared algorithm, so it must
 * be set before either call, or the null algorithm throws. Strings are encoded as UTF-16, and
 * ciphertext travels as base64.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using Logging;

internal static class StringEncryption
{
	const int Keylength = 32;
	const int IVlength = 16;
	static readonly byte[] SaltElement = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");

	static SymmetricAlgorithm algtm;
	
	static string password;

	public static string Password
	{
		get
		{
			return password;
		}
		set
		{
			password = value;
			CreateAlgorithm();
		}
	}

	static void CreateAlgorithm()
	{
		algtm = Rijndael.Create();
		Rfc2898DeriveBytes db = new Rfc2898DeriveBytes(password, SaltElement);

		algtm.Padding = PaddingMode.ISO10126;

		// The key takes the first 32 derived bytes and the IV the next 16, so swapping these two
		// calls would change both.
		algtm.Key = db.GetBytes(Keylength);
		algtm.IV = db.GetBytes(IVlength);
	}

	public static string EncryptString(string input)
	{
		byte[] inp = Encoding.Unicode.GetBytes(input);

		MemoryStream ms = new MemoryStream();
		CryptoStream cstr = new CryptoStream(ms, algtm.CreateEncryptor(), CryptoStreamMode.Write);

		cstr.Write(inp, 0, inp.Length);

		// Closing flushes the final padded block into the memory stream, so ms.ToArray must come
		// after this line to see the complete output.
		cstr.Close();

		return Convert.ToBase64String(ms.ToArray());
	}

	public static string DecryptString(string inp)
	{
		byte[] enc = Convert.FromBase64String(inp);

		MemoryStream ms = new MemoryStream();
		CryptoStream cstr = new CryptoStream(ms, algtm.CreateDecryptor(), CryptoStreamMode.Write);

		cstr.Write(enc, 0, enc.Length);

		cstr.Close();

		return Encoding.Unicode.GetString(ms.ToArray());
	}
}
