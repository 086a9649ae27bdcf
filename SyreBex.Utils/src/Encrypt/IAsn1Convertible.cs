/*
 * Common base of the parser interfaces: anything that can produce a BouncyCastle Asn1Object.
 */
using Org.BouncyCastle.Asn1;

namespace SyreBex.Utils.Encrypt
{
    public interface IAsn1Convertible
    {
        Asn1Object ToAsn1Object();
    }
}
