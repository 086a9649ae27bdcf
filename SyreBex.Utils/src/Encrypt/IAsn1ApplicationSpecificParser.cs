/*
 * Reads objects from application-specific ASN.1 content, each returned as an ASN.1-convertible
 * value.
 */
namespace SyreBex.Utils.Encrypt
{
    public interface IAsn1ApplicationSpecificParser
        : IAsn1Convertible
    {
        IAsn1Convertible ReadObject();
    }
}
