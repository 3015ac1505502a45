using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace com.ibm.team.foundation.core.encryption
{
    /// <summary>
    /// Convenience class for encrypting Strings for storage in .NET's Settings.Default
    /// </summary>
	public class DataEncryption
	{
        static byte[] optionalEntropy = {0, 0, 0, 0, 0};

        static string RTCNET = "RTCNET";

        /// <summary>
        /// Encrypts the given password
        /// </summary>
        /// <param name="password">the password</param>
        /// <returns>Base64 encoded encrypted password</returns>
        public static string EncryptPassword(string password)
        {
            // UTF-16 bytes; DecryptPassword decodes with the same encoding, and the two must
            // match.
            byte[] blockData = Encoding.Unicode.GetBytes(password);
            // LocalMachine scope ties the result to this machine. Unprotect must be given the same
            // entropy bytes.
            byte[] encryptedData = ProtectedData.Protect(blockData, optionalEntropy, DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(encryptedData);
        }

        /// <summary>
        /// Decrypts the given password
        /// </summary>
        /// <param name="encryptedPassword">the encrypted password</param>
        /// <returns>null, if decrypting failed, otherwise plain-text password</returns>
        public static string DecryptPassword(string encryptedPassword)
        {
            // Outside the try, so malformed Base64 throws FormatException instead of returning
            // null.
            byte[] data = Convert.FromBase64String(encryptedPassword);
            try
            {
                byte[] decryptedData = ProtectedData.Unprotect(data, optionalEntropy, DataProtectionScope.LocalMachine);
                return Encoding.Unicode.GetString(decryptedData);
            }
            catch (Exception)
            {
                //Nothing to do here.
            }
            return null;
        }

        /// <summary>
        /// Encrypts the given string with the default encryption.
        /// </summary>
        /// <param name="data">the unencrypted string.</param>
        /// <returns>the encrypted string. null if data was null, also if encryption failed</returns>
        public static string EncryptRijndael(string data)
        {
            try
            {
                // Null and empty input both return null, so an empty string does not survive a
                // round trip.
                if (data == null || data.Length == 0) { return null; }
                byte[] clearBytes = Encoding.Unicode.GetBytes(data); //Converting to unicode for all languages support

                MemoryStream ms = new MemoryStream();
                Rijndael alg = Rijndael.Create();

                // Key and IV come from one deriver in order: the first 32 bytes form the key, the
                // next 16 the IV. DecryptRijndael must repeat exactly this sequence.
                PasswordDeriveBytes pdb = new PasswordDeriveBytes(RTCNET, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });

                alg.Key = pdb.GetBytes(32);
                alg.IV = pdb.GetBytes(16);

                CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);

                cs.Write(clearBytes, 0, clearBytes.Length);

                // Closing flushes the final padded block; reading the stream before this would
                // lose it. ToArray still works after the stream is closed.
                cs.Close();

                byte[] encryptedData = ms.ToArray();

                return Convert.ToBase64String(encryptedData);
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        /// <summary>
        /// Decrypts the given string with the default encryption.
        /// </summary>
        /// <param name="encryptedData">the encrypted string.</param>
        /// <returns>the unencrypted string.  null if data was null, also if decryption failed</returns>
        public static string DecryptRijndael(string encryptedData)
        {
            try
            {
                if (encryptedData == null) { return null; }
                // Malformed Base64 raises FormatException, which the handlers below do not catch.
                byte[] cipherBytes = Convert.FromBase64String(encryptedData);

                MemoryStream ms = new MemoryStream();
                Rijndael alg = Rijndael.Create();

                PasswordDeriveBytes pdb = new PasswordDeriveBytes(RTCNET, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });

                alg.Key = pdb.GetBytes(32);
                alg.IV = pdb.GetBytes(16);

                CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);

                cs.Write(cipherBytes, 0, cipherBytes.Length);

                // A wrong key or corrupt input fails here on the final padding check and returns
                // null through the handler below.
                cs.Close();

                byte[] decryptedData = ms.ToArray();

                return Encoding.Unicode.GetString(decryptedData);
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }
    }
}
