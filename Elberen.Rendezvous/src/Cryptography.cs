/*
 * Encrypts and decrypts text with AES, returning Base64 strings, using one of two incompatible
 * layouts built from the shared constant KeyPart. The _Old pair derives separate AES and
 * HMAC-SHA256 keys from KeyPart through PBKDF2 with fresh random salts, then appends a tag that
 * decryption checks before deciphering. The newer pair uses KeyPart's bytes directly as a 32-byte
 * AES key and only prefixes a random IV. Each decryptor parses only its own layout. Every public
 * method catches all exceptions and returns an empty string instead.
 */
#nullable disable
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
namespace Elberen.Rendezvous
{
    public class Cryptography
    {
        private const int AesBlockByteSize = 128 / 8;
        private const int PasswordSaltByteSize = 128 / 8;
        private const int PasswordByteSize = 256 / 8;
        private const int PasswordIterationCount = 100_000;
        private const int SignatureByteSize = 256 / 8;
        /// <summary>
        /// Adds up to 16+16+16+32 = 80 bytes for the two salts, the IV and the tag, with no
        /// ciphertext counted; a 5-byte text actually yields 96 bytes.
        /// </summary>
        private const int MinimumEncryptedMessageByteSize = AesBlockByteSize + PasswordSaltByteSize + AesBlockByteSize + SignatureByteSize;
		/// <summary>
		/// Acts as the PBKDF2 passphrase in the _Old methods and as raw key bytes in the newer
		/// ones, so changing it leaves all earlier output undecryptable.
		/// </summary>
		private const string KeyPart = "<encryption-key-placeholder>";
        private static readonly Encoding StringEncoding = Encoding.UTF8;
        /// <summary>
        /// A single static generator shared by all calls; it supplies the salts and IVs of the _Old
        /// layout.
        /// </summary>
        private static readonly RandomNumberGenerator Random = RandomNumberGenerator.Create();

		public static string EncryptText_Old(string plainText)
        {
            try
            {
                // Separate salts for the message and the signature give two independent keys from
                // the same passphrase.
                byte[] messagePasswordSalt = GenerateRandomBytes(PasswordSaltByteSize);
                byte[] messagePasswordBytes = GetKey(KeyPart, messagePasswordSalt);

                byte[] messageEncryptionIv = GenerateRandomBytes(AesBlockByteSize);
                byte[] messageCiphertext;

                using (Aes aes = CreateAes())
                using (ICryptoTransform encryptor = aes.CreateEncryptor(messagePasswordBytes, messageEncryptionIv))
                {
                    byte[] plaintext = StringEncoding.GetBytes(plainText);
                    messageCiphertext = encryptor.TransformFinalBlock(plaintext, 0, plaintext.Length);
                }

                byte[] signaturePasswordSalt = GenerateRandomBytes(PasswordSaltByteSize);
                byte[] signaturePasswordBytes = GetKey(KeyPart, signaturePasswordSalt);

                // Layout: signature salt, message salt, IV, ciphertext, then 32 zero bytes
                // reserved for the tag.
                byte[] encryptedMessage = MergeArrays(SignatureByteSize, signaturePasswordSalt, messagePasswordSalt, messageEncryptionIv, messageCiphertext);

                using (HMACSHA256 hmac = new HMACSHA256(signaturePasswordBytes))
                {
                    int signatureOffset = encryptedMessage.Length - SignatureByteSize;
                    // The HMAC covers everything before the reserved tail, which is then
                    // overwritten with the tag.
                    byte[] signature = hmac.ComputeHash(encryptedMessage, 0, signatureOffset);

                    signature.CopyTo(encryptedMessage, signatureOffset);
                }

                return Convert.ToBase64String(encryptedMessage);
            }
            catch (Exception)
            {

            }

            // Reached only when an exception was swallowed above.
            return string.Empty;
        }
		public static string DecryptText_Old(string cipherText)
        {
            try
            {
                byte[] encryptedMessage = Convert.FromBase64String(cipherText);

                // Rejects input too short to hold both salts, the IV and the tag.
                if (encryptedMessage is null || encryptedMessage.Length < MinimumEncryptedMessageByteSize)
                {
                    throw new ArgumentException("Invalid length of encrypted data");
                }

                var signaturePasswordSalt = encryptedMessage.Skip(0).Take(PasswordSaltByteSize).ToArray();
                var messagePasswordSalt = encryptedMessage.Skip(PasswordSaltByteSize).Take(PasswordSaltByteSize).ToArray();
                var messageEncryptionIv = encryptedMessage.Skip(PasswordSaltByteSize * 2).Take(AesBlockByteSize).ToArray();
                var signature = encryptedMessage.Skip(encryptedMessage.Length - SignatureByteSize).Take(SignatureByteSize).ToArray();

                // Always 16+16+16 = 48, where the ciphertext starts.
                int messageIndex = signaturePasswordSalt.Length + messagePasswordSalt.Length + messageEncryptionIv.Length;
                // For a 96-byte message: 96 - 48 - 32 = 16 ciphertext bytes.
                int ciphertextLength = encryptedMessage.Length - messageIndex - signature.Length;

                byte[] signaturePasswordBytes = GetKey(KeyPart, signaturePasswordSalt);
                byte[] messagePasswordBytes = GetKey(KeyPart, messagePasswordSalt);

                using (HMACSHA256 hmac = new HMACSHA256(signaturePasswordBytes))
                {
                    int signatureOffset = encryptedMessage.Length - SignatureByteSize;
                    byte[] calculatedSignature = hmac.ComputeHash(encryptedMessage, 0, signatureOffset);

                    // ORs the XOR of every byte pair across all 32 bytes instead of stopping at
                    // the first mismatch, so timing does not reveal where the tags differ.
                    int difference = 0;
                    for (int i = 0; i < signature.Length; i++)
                    {
                        difference |= signature[i] ^ calculatedSignature[i];
                    }

                    if (difference != 0)
                    {
                        throw new CryptographicException("Invalid signature");
                    }
                }

                // Decryption runs only after the tag matched, so altered data never reaches
                // padding removal.
                using (Aes aes = CreateAes())
                using (ICryptoTransform decryptor = aes.CreateDecryptor(messagePasswordBytes, messageEncryptionIv))
                {
                    byte[] plaintext = decryptor.TransformFinalBlock(encryptedMessage, messageIndex, ciphertextLength);
                    return StringEncoding.GetString(plaintext);
                }
            }
            catch (Exception)
            {

            }

            // An empty result stands for both a failure and an empty plaintext.
            return string.Empty;
        }

        /// <summary>
        /// PBKDF2 with HMAC-SHA256 is deterministic, so the same passphrase and stored salt rebuild
        /// the same 32-byte key during decryption.
        /// </summary>
        private static byte[] GetKey(string password, byte[] passwordSalt)
        {
            var passwordBytes = StringEncoding.GetBytes(password);

            using (Rfc2898DeriveBytes keyDerivation = new Rfc2898DeriveBytes(passwordBytes, passwordSalt, PasswordIterationCount, HashAlgorithmName.SHA256))
            {
                return keyDerivation.GetBytes(PasswordByteSize);
            }
        }
        private static byte[] GenerateRandomBytes(int numberOfBytes)
        {
            var randomBytes = new byte[numberOfBytes];

            Random.GetBytes(randomBytes);

            return randomBytes;
        }
        /// <summary>
        /// Concatenates the arrays in order and appends additionalCapacity zero bytes. Because
        /// params follows the optional parameter, the capacity is passed positionally. For example,
        /// 16+16+16+16 plus 32 gives 96.
        /// </summary>
        private static byte[] MergeArrays(int additionalCapacity = 0, params byte[][] arrays)
        {
            var merged = new byte[arrays.Sum(a => a.Length) + additionalCapacity];

            // After each copy, the write offset advances by the length of the array just copied.
            for (int i = 0, arrayCopyOffset = 0; i < arrays.GetLength(0); arrayCopyOffset += arrays[i].Length, i++)
            {
                arrays[i].CopyTo(merged, arrayCopyOffset);
            }

            return merged;
        }
        /// <summary>
        /// PKCS7 pads to the next multiple of 16, so a 16-byte input gets a whole extra block.
        /// </summary>
        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;

            return aes;
        }

		/// <summary>
		/// Uses no salt, key derivation or tag; the output is just the IV followed by the
		/// ciphertext.
		/// </summary>
		public static string EncryptText(string plainText)
        {
            // Convert key part string to a valid AES key (32 bytes)
            byte[] keyBytes = Encoding.UTF8.GetBytes(KeyPart);
            // Shorter key strings leave trailing zero bytes, and longer ones are cut at 32 bytes.
            byte[] aesKey = new byte[32]; 
            Buffer.BlockCopy(keyBytes, 0, aesKey, 0, Math.Min(keyBytes.Length, aesKey.Length));

            try
            {
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = aesKey;
                    // A fresh IV per call makes equal texts encrypt differently.
                    aesAlg.GenerateIV(); // Generate a random IV
                    byte[] iv = aesAlg.IV;

                    using (var encryptor = aesAlg.CreateEncryptor())
                    {
                        byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                        byte[] encryptedBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);

                        // Combine IV + Encrypted Data
                        byte[] combined = new byte[iv.Length + encryptedBytes.Length];
                        // The IV goes first, where DecryptText reads it; a 5-byte text gives 16+16
                        // = 32 bytes, or 44 Base64 characters.
                        Buffer.BlockCopy(iv, 0, combined, 0, iv.Length);
                        Buffer.BlockCopy(encryptedBytes, 0, combined, iv.Length, encryptedBytes.Length);

                        return Convert.ToBase64String(combined);
                    }
                }
            }
            catch (Exception)
            {
                
            }

            return string.Empty;
        }

		public static string DecryptText(string cipherText)
        {
            try
            {
                // Null or malformed Base64 throws here, and the catch turns that into an empty
                // string.
                byte[] cipherBytes = Convert.FromBase64String(cipherText);

                byte[] keyBytes = Encoding.UTF8.GetBytes(KeyPart);
                byte[] aesKey = new byte[32];
                // Must build the same zero-padded key as EncryptText.
                Buffer.BlockCopy(keyBytes, 0, aesKey, 0, Math.Min(keyBytes.Length, aesKey.Length));

                byte[] iv = new byte[AesBlockByteSize]; 
                // Inputs shorter than 16 bytes throw here and yield an empty string.
                Buffer.BlockCopy(cipherBytes, 0, iv, 0, iv.Length);

                int encryptedLength = cipherBytes.Length - iv.Length;
                byte[] encryptedBytes = new byte[encryptedLength];
                Buffer.BlockCopy(cipherBytes, iv.Length, encryptedBytes, 0, encryptedLength);

                // Relies on the Aes default CBC mode and PKCS7 padding, matching EncryptText; a
                // wrong key or altered bytes usually surface as a padding exception.
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = aesKey;
                    aesAlg.IV = iv;

                    using (var decryptor = aesAlg.CreateDecryptor())
                    {
                        byte[] decryptedBytes = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
                        return Encoding.UTF8.GetString(decryptedBytes);
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
