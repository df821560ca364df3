/*
 * Holds an RSA public key as an XML string in the .NET RSAKeyValue format, with its base64 Modulus
 * and Exponent elements.
 */
using System.Security.Cryptography;
using UnityEngine;

namespace TFUMod
{
    /// <summary>The public RSA key.</summary>
    public static class NetKeys
    {
        public const string Public =
              "<RSAKeyValue><Modulus>zW5IMpZLiZtSgkwwzq86CMDzeppyGdH9686QyFo5kbPu1kK7Oc7FaYQ16SuNLiwAVGxV8G2saGQP9IyF838ovowlSIqb3qAShd9aalhCHX+6huxQEe34Nzyd1KX2K/9Plo9yEh7Xt9MwoJ2px3AmDv6GjGPq1lcBizXdmhH+Z4M=</Modulus>"
            + "<Exponent>AQAB</Exponent></RSAKeyValue>";
    }
}
