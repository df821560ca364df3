/*
 * Builds tokenised CDN URLs. The base64 passphrase is decoded once in the constructor. Each call
 * hashes the path together with the passphrase using MD5 and appends the digest as lowercase hex
 * in a token query parameter. Calls reuse one StringBuilder and one hasher per instance.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public class SignedCdnUrlProvider : UrlProvider
{
	private readonly string cdnAaddress;
	private readonly string urlSigningPassPhrase;
	private readonly StringBuilder addressBuilder;
	private readonly MD5CryptoServiceProvider md5Hasher; 

	public SignedCdnUrlProvider(string _cdnAaddress, string _urlSigningPassPhrase)
	{
		if (_cdnAaddress.IsNullOrWhiteSpace() || _urlSigningPassPhrase.IsNullOrWhiteSpace())
		{
			// The message shows the address, but the passphrase only as null or hidden.
			throw new System.ArgumentNullException("_cdnAaddress: " + _cdnAaddress + " _urlSigningPassPhrase: " + (_urlSigningPassPhrase == null ? "null" : "<hidden>"));
		}

		cdnAaddress = _cdnAaddress;
		// This throws a FormatException if the passphrase is not valid base64.
		urlSigningPassPhrase = Encoding.UTF8.GetString(Convert.FromBase64String(_urlSigningPassPhrase));
		addressBuilder = new StringBuilder();
		md5Hasher = new MD5CryptoServiceProvider();
	}

	public override string GetUrl(string _resourceIdentifier)
	{
		addressBuilder.Length = 0;
		// The hash input is the path without the base address, for example "/a.png?pass=" followed
		// by the decoded passphrase.
		addressBuilder.Append('/').Append(_resourceIdentifier).Append("?pass=").Append(urlSigningPassPhrase);

		byte[] inputBytes = Encoding.UTF8.GetBytes(addressBuilder.ToString());
		byte[] tokenBytes = md5Hasher.ComputeHash(inputBytes);

		addressBuilder.Length = 0;
		addressBuilder.Append(cdnAaddress).Append('/').Append(_resourceIdentifier).Append("?token=");

		// The 16 digest bytes become 32 lowercase hex characters, each byte padded to two digits.
		for (int i = 0; i < tokenBytes.Length; ++i)
		{
			addressBuilder.Append(tokenBytes[i].ToString("x2"));
		}

		return addressBuilder.ToString();
	}
}
