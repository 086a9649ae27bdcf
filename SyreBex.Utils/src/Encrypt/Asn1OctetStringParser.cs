/*
 * Exposes an ASN.1 octet string's content as a readable stream, still convertible to an
 * Asn1Object.
 */
using System.IO;

namespace SyreBex.Utils.Encrypt
{
    public interface Asn1OctetStringParser : IAsn1Convertible
    {
        Stream GetOctetStream();
    }
}
