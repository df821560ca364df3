// Stand-in for the uLink networking library: PublicKey, an RSA public key given as the XML text
// <RSAKeyValue><Modulus>..</Modulus><Exponent>..</Exponent></RSAKeyValue> (base 64 numbers).
// It keeps the key's parts as given; no key is made here.
using System.Text.RegularExpressions;

namespace uLink
{
    public class PublicKey
    {
        public PublicKey(string xml)
        {
            modulus = Element(xml, "Modulus");
            exponent = Element(xml, "Exponent");
        }

        public string modulus { get; private set; }

        public string exponent { get; private set; }

        private static string Element(string xml, string name)
        {
            Match match = Regex.Match(xml ?? string.Empty, "<" + name + ">(.*?)</" + name + ">", RegexOptions.Singleline);
            return match.Success ? match.Groups[1].Value.Trim() : null;
        }
    }
}
