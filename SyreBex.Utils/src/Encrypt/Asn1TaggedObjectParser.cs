/*
 * Reports a tagged object's tag number and gives a parser for its content, chosen by tag and
 * explicit or implicit mode.
 */
namespace SyreBex.Utils.Encrypt
{
	public interface Asn1TaggedObjectParser
		: IAsn1Convertible
	{
		int TagNo { get; }

		IAsn1Convertible GetObjectParser(int tag, bool isExplicit);
	}
}
