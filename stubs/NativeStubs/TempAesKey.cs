// Stand-in for TempAesKey.dll (native, Windows): the temporary-key exchange and AES-GCM the
// drive sync-key download uses (SyncUserKeyService). Same entry points and ANSI string results.
// GetTempAesKey wraps the client's random AES key for the server: an ephemeral P-256 key pair,
// ECDH with the server's public key, KEK = SHA-256(shared x), AES-GCM(KEK) over the random key;
// the result is hex(ephemeral public point (65) || IV (12) || ciphertext+tag). AES_GCM_Encrypt
// and AES_GCM_Decrypt use the layout IV (12) || ciphertext || tag (16); Encrypt returns it in
// Base64, Decrypt returns the plaintext as text.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;

namespace NativeStubs
{
    /// <summary>
    /// TempAesKey.dll: GetTempAesKey, AES_GCM_Encrypt, AES_GCM_Decrypt.
    /// </summary>
    public static class TempAesKey
    {
        private const int IvLength = 12;
        private const int TagBits = 128;

        private static readonly object locker = new object();
        private static IntPtr lastResult = IntPtr.Zero;

        /// <summary>
        /// Wraps randomKey for the holder of the EC public key.
        /// </summary>
        /// <param name="publicKey">ANSI bytes of the Base64 X9.62 P-256 public point</param>
        /// <param name="randomKey">the client's temporary AES key</param>
        /// <returns>ANSI hex text, or IntPtr.Zero when the public key is not a P-256 point</returns>
        public static IntPtr GetTempAesKey(byte[] publicKey, byte[] randomKey)
        {
            try
            {
                X9ECParameters curve = ECNamedCurveTable.GetByName("secp256r1");
                ECDomainParameters domain = new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H);
                byte[] point = Convert.FromBase64String(Encoding.ASCII.GetString(publicKey).Trim('\0', ' '));
                ECPublicKeyParameters serverKey = new ECPublicKeyParameters(curve.Curve.DecodePoint(point), domain);

                ECKeyPairGenerator generator = new ECKeyPairGenerator();
                generator.Init(new ECKeyGenerationParameters(domain, new SecureRandom()));
                AsymmetricCipherKeyPair ephemeral = generator.GenerateKeyPair();
                byte[] kek = DeriveKek((ECPrivateKeyParameters)ephemeral.Private, serverKey);

                byte[] wrapped = Encrypt(kek, randomKey);
                byte[] ephemeralPoint = ((ECPublicKeyParameters)ephemeral.Public).Q.GetEncoded(false);
                return Result(Hex(Arrays.Concatenate(ephemeralPoint, wrapped)));
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// AES-GCM encryption; the result is Base64(IV || ciphertext || tag).
        /// </summary>
        public static IntPtr AES_GCM_Encrypt(byte[] data, byte[] key, int dataLength, int keyLength)
        {
            try
            {
                return Result(Convert.ToBase64String(Encrypt(Take(key, keyLength), Take(data, dataLength))));
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// AES-GCM decryption of IV || ciphertext || tag; the result is the plaintext as text, or
        /// IntPtr.Zero when the tag does not verify.
        /// </summary>
        public static IntPtr AES_GCM_Decrypt(byte[] data, byte[] key, int dataLength, int keyLength)
        {
            try
            {
                return Result(Encoding.ASCII.GetString(Decrypt(Take(key, keyLength), Take(data, dataLength))));
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// KEK = SHA-256 of the ECDH shared x coordinate (32 bytes, big-endian).
        /// </summary>
        public static byte[] DeriveKek(ECPrivateKeyParameters privateKey, ECPublicKeyParameters publicKey)
        {
            ECDHBasicAgreement agreement = new ECDHBasicAgreement();
            agreement.Init(privateKey);
            BigInteger shared = agreement.CalculateAgreement(publicKey);
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(BigIntegers.AsUnsignedByteArray(32, shared));
            }
        }

        /// <summary>
        /// AES-GCM: IV (12 random bytes) || ciphertext || tag (16).
        /// </summary>
        public static byte[] Encrypt(byte[] key, byte[] plain)
        {
            byte[] iv = new byte[IvLength];
            new SecureRandom().NextBytes(iv);
            GcmBlockCipher gcm = new GcmBlockCipher(new AesEngine());
            gcm.Init(true, new AeadParameters(new KeyParameter(key), TagBits, iv));
            byte[] output = new byte[gcm.GetOutputSize(plain.Length)];
            int length = gcm.ProcessBytes(plain, 0, plain.Length, output, 0);
            gcm.DoFinal(output, length);
            return Arrays.Concatenate(iv, output);
        }

        /// <summary>
        /// AES-GCM decryption of IV || ciphertext || tag; throws when the tag does not verify.
        /// </summary>
        public static byte[] Decrypt(byte[] key, byte[] data)
        {
            GcmBlockCipher gcm = new GcmBlockCipher(new AesEngine());
            gcm.Init(false, new AeadParameters(new KeyParameter(key), TagBits, Arrays.CopyOfRange(data, 0, IvLength)));
            byte[] output = new byte[gcm.GetOutputSize(data.Length - IvLength)];
            int length = gcm.ProcessBytes(data, IvLength, data.Length - IvLength, output, 0);
            length += gcm.DoFinal(output, length);
            return Arrays.CopyOfRange(output, 0, length);
        }

        private static byte[] Take(byte[] data, int length)
        {
            return length >= 0 && length < data.Length ? Arrays.CopyOfRange(data, 0, length) : data;
        }

        private static string Hex(byte[] data)
        {
            StringBuilder builder = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
            {
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Like the DLL's static result buffer, each result stays valid until the next call.
        /// </summary>
        private static IntPtr Result(string text)
        {
            lock (locker)
            {
                if (lastResult != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(lastResult);
                }
                lastResult = Marshal.StringToHGlobalAnsi(text);
                return lastResult;
            }
        }
    }
}
