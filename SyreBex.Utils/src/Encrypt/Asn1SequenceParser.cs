/*
 * Reads a sequence's elements one at a time, each returned as an ASN.1-convertible value.
 */
namespace SyreBex.Utils.Encrypt
{
    public interface Asn1SequenceParser : IAsn1Convertible
    {
        IAsn1Convertible ReadObject();
    }
}
