/*
 * Encrypts and decrypts strings with Rijndael, keyed by PBKDF2 over a password and a salt string.
 * The public methods wrap the private ones and add Base64 on the ciphertext side. A round trip
 * needs the same password and salt. Empty input or any thrown exception yields an empty string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace quaneTro
{
    public class JcPasswd
    {
        /// <summary>
        /// Key and IV are consecutive bytes of one PBKDF2 stream. With RijndaelManaged's default
        /// 256-bit key and 128-bit block, bytes 0–31 form the key and bytes 32–47 the IV, so
        /// swapping the two reads changes every result.
        /// </summary>
        private void GenerateKeyFromPassword(string password, int keySize, out byte[] key, int blockSize, out byte[] iv,string ss)
        {
            // Rfc2898DeriveBytes needs a salt of at least 8 bytes, so a salt like "abc" (3 bytes)
            // throws, and the public methods turn that into an empty result.
            byte[] salt = Encoding.UTF8.GetBytes(ss);

            // PBKDF2
            Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, salt);
            deriveBytes.IterationCount = 1000;

            key = deriveBytes.GetBytes(keySize / 8);
            iv = deriveBytes.GetBytes(blockSize / 8);
        }

        private byte[] EncryptString(string sourceString, string password, string ss)
        {
            // RijndaelManaged object
            RijndaelManaged rijndael = new RijndaelManaged();

            byte[] key;
            byte[] iv;
            GenerateKeyFromPassword(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv,ss);
            rijndael.Key = key;
            rijndael.IV = iv;

            // Encryption
            byte[] sourceBytes = Encoding.UTF8.GetBytes(sourceString);

            ICryptoTransform transform = rijndael.CreateEncryptor();

            // Default CBC with PKCS7 padding pads to whole 16-byte blocks: 5 bytes of text give 16
            // bytes of output, and 16 bytes give 32.
            byte[] encryptBytes = transform.TransformFinalBlock(sourceBytes, 0, sourceBytes.Length);
            transform.Dispose();

            return encryptBytes;
        }

        private string DecryptString(byte[] strBytes, string password, string ss)
        {
            // RijndaelManaged object
            RijndaelManaged rijndael = new RijndaelManaged();

            byte[] key;
            byte[] iv;
            GenerateKeyFromPassword(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv, ss);
            rijndael.Key = key;
            rijndael.IV = iv;

            // Decryption
            ICryptoTransform decryptor = rijndael.CreateDecryptor();

            // A wrong password or salt can fail the padding check here and throw.
            byte[] sourceBytes = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
            decryptor.Dispose();

            return Encoding.UTF8.GetString(sourceBytes);
        }
        public string EncryptPasswd(string sourceString, string password, string ss)
        {
            string ret = "";

            if (sourceString != "")
            {
                try
                {
                    byte[] encryptBytes = EncryptString(sourceString, password,ss);

                    ret = Convert.ToBase64String(encryptBytes);
                }
                catch
                {
                }
            }

            return ret;
        }

        public string DecryptPasswd(string strString, string password, string ss)
        {
            string ret = "";

            if (strString != "")
            {
                try
                {
                    // Malformed Base64 throws here and is caught like any other decryption
                    // failure.
                    byte[] strBytes = Convert.FromBase64String(strString);

                    ret = DecryptString(strBytes, password,ss);
                }
                catch
                {
                }
            }

            return ret;
        }
    }
}
