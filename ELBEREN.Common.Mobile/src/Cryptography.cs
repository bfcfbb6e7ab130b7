using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;


namespace ELBEREN.Common.Mobile
{
    public static class Cryptography
    {
        //DES Encryption password
        private static readonly string _DES = "DES_PASSWORD_PLACEHOLDER";

        //DES Encryption/Decryption
        private static string DESEncrypt(string input)
        {
            //Get key from DES_EncryptionPassword
            var DES_EncryptionPassword =
                _DES;

            var CryptoKey = new byte[] { };
            CryptoKey = Encoding.UTF8.GetBytes(DES_EncryptionPassword.Substring(0, 8));

            var CryptoIV = new byte[] { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

            //DES Encryption
            var DESProvider = new DESCryptoServiceProvider();
            var inputByteArray = Encoding.UTF8.GetBytes(input);
            var ms = new MemoryStream();
            var cryptoStream = new CryptoStream(ms, DESProvider.CreateEncryptor(CryptoKey, CryptoIV), CryptoStreamMode.Write);
            cryptoStream.Write(inputByteArray, 0, inputByteArray.Length);
            cryptoStream.FlushFinalBlock();

            // Return Base64 String
            return Convert.ToBase64String(ms.ToArray());
        }



        //AES introduced with 8.0.0.0
        private static readonly Version AESWebAppVersion = new Version("8.0.0.0");
        //New AES version introduced with 8.3.0.0
        private static readonly Version NewAESWebAppVersion = new Version("8.3.0.0");

        /// <summary>
        /// The encrypt method decides which encryptor to use based on the AppVersion.
        /// Versions older than 8.0.0.0 use the DES encryption.
        /// Version 8.0.0.0 or greater are using the AES encryption.
        /// </summary>
        /// <param name="input">The input to encrypt.</param>
        /// <param name="version">Version is the version of the application.</param>
        /// <returns>Returns the encrypted string of the input, using different encryption tools dependent on version.</returns>
        public static string Encrypt(string input, Version version)
        {
            //If appVersion greater or equal to the new AES App Version (8.3.0.0)
            if (version >= NewAESWebAppVersion)
            {
                // Call to wrapper for newest AES encryption method.
                return Elberen.Rendezvous.Cryptography.EncryptText(input);
            }
            else if (version >= AESWebAppVersion)
            {
                // Call to wrapper for old AES encryption method.
                return Elberen.Rendezvous.Cryptography.EncryptText_Old(input);
            }
            else
            {
                // call Cryptography method for DES Encryption
                return DESEncrypt(input);
            }
        }
    }
}
