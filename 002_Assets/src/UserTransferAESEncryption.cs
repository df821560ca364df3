global using Encryption = UserTransferAESEncryption;
using System;
using UnityEngine;
using System.Security.Cryptography;

public class UserTransferAESEncryption
{
    // Public key to encrypt any user transfer AES keys.
    public const string publicKey = "<RSAKeyValue><Modulus>rCns4hlmpMXcyUufJRSsHwTyt6xXbez4ABsG1Kk6YayrWBpTudMMj8tIGvu1dA1wMuyS3OdoAEoBTc9qb3LoBvegyQPMjFQQRc0RGk3rX7zI9gqV5GMzuHwKSIEsgvv38NwlKld0cDeBt5H6/1y93K7KowPTrX/VY7F30l3nOCU=</Modulus><Exponent>EQ==</Exponent></RSAKeyValue>";

    /// <summary>
    /// Encrypts a transfer key with the embedded RSA public key using PKCS#1 v1.5 padding, since
    /// the false argument disables OAEP.
    /// </summary>
    public static string Encrypt(string key)
    {
        RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();

        RSA.FromXmlString(publicKey);
        // Turn the char encoding into byte
        byte[] charbytes = new byte[key.Length * 2];
        // Each UTF-16 char becomes two bytes; for example, an 8 char key gives 16 bytes to
        // encrypt.
        Buffer.BlockCopy(key.ToCharArray(), 0, charbytes, 0, charbytes.Length);

        // encrypt the byte array
        byte[] encoded = RSA.Encrypt(charbytes, false);
        // turn bytes into chars

        char[] cleanto = new char[encoded.Length / 2];
        // The ciphertext bytes are packed two per char, so the string holds half as many chars as
        // there are bytes.
        Buffer.BlockCopy(encoded, 0, cleanto, 0, encoded.Length);
        return new string(cleanto);
    }
}
