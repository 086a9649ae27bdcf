/*
 * Reads a set's elements one at a time, each returned as an ASN.1-convertible value.
 */
namespace SyreBex.Utils.Encrypt
{
	public interface Asn1SetParser: IAsn1Convertible
	{
		IAsn1Convertible ReadObject();
	}
}
