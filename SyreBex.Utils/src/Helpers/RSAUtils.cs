/*
 * Wraps BouncyCastle RSA for public-key OAEP encryption and SHA-256 signature checks in PSS or
 * PKCS#1 v1.5 form. The encrypt overloads all end in the first one. The byte overloads use OAEP
 * with SHA-1, while the string overload uses OAEP with SHA-256 and Base64-encodes the result, so
 * the decrypting side must match the overload used.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using System;
using System.Text;

namespace SyreBex.Utils.Helpers
{
    public class RSAUtils
    {
        /// <summary>
        /// publicKey is a Base64 SubjectPublicKeyInfo, and a non-RSA key fails the cast. DoFinal
        /// encrypts one block, so a 2048-bit key takes at most 256 − 2×20 − 2 = 214 bytes with
        /// SHA-1 OAEP, or 190 with SHA-256.
        /// </summary>
        public static byte[] RSAEncryptByPublicKey(string publicKey, byte[] waitEncryptBytes, string algorithm)
        {
            algorithm = string.IsNullOrEmpty(algorithm) ? "RSA/ECB/OAEPWithSHA_1AndMGF1Padding" : algorithm;
            RsaKeyParameters pubKeyParam = (RsaKeyParameters)PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey));
            IBufferedCipher cipher = CipherUtilities.GetCipher(algorithm);
            cipher.Init(true, pubKeyParam);
            return cipher.DoFinal(waitEncryptBytes);
        }

        public static byte[] RSAEncryptByPublicKey(string publicKey, byte[] waitEncryptBytes)
        {
            return RSAEncryptByPublicKey(publicKey, waitEncryptBytes, "RSA/ECB/OAEPWithSHA_1AndMGF1Padding");
        }

        public static string RSAEncryptByPublicKey(string publicKey, string waitEncryptString)
        {
            byte[] waitEncryptBytes = Encoding.UTF8.GetBytes(waitEncryptString);
            return Convert.ToBase64String(RSAEncryptByPublicKey(publicKey, waitEncryptBytes, "RSA/ECB/OAEPWithSHA-256AndMGF1Padding"));
        }

        /// <summary>
        /// Here the key arrives as raw DER bytes, not Base64. A signature mismatch returns false,
        /// and pss = false switches to PKCS#1 v1.5 with a DigestInfo-wrapped hash.
        /// </summary>
        public static Boolean VerifySign(Byte[] publicKey, Byte[] waitSign, Byte[] sign, Boolean pss = true)
        {
            RsaKeyParameters pubKeyParam = (RsaKeyParameters)PublicKeyFactory.CreateKey(publicKey);
            ISigner signer = GetSHA256PSSRSASigner();
            if (!pss)
            {
                signer = GetSHA256RSASigner();
            }
            signer.Init(false, pubKeyParam);
            signer.BlockUpdate(waitSign, 0, waitSign.Length);
            return signer.VerifySignature(sign);
        }

        private static ISigner GetSHA256RSASigner()
        {
            return new RsaDigestSigner(new Sha256Digest());
        }

        private static ISigner GetSHA256PSSRSASigner()
        {
            return new PssSigner(new RsaBlindedEngine(), new Sha256Digest());
        }
    }
}
