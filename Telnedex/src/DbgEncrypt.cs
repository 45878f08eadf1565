/*
 * Encrypts a string with TripleDES in ECB mode with PKCS7 padding under a fixed built-in key, and
 * returns the ciphertext as Base64. Null or empty input returns an empty string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Telnedex
{
   public class DbgEncrypt
   {
      public static string Encrypt(string toEncrypt, bool useHashing)
      {
         string finalString = "";
         if (toEncrypt != null && toEncrypt.Length > 0)
         {
            string key = "PLACEHOLDER_KEY_24_BYTES";
            byte[] keyArray;
            byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);   // string to Encode should be encoded

            // With hashing, the key is the 16-byte MD5 digest of the key string. Without it, the
            // key string's UTF-8 bytes are used as they are, so their count must be a valid
            // TripleDES key size of 16 or 24 bytes.
            if (useHashing)
            {
               System.Security.Cryptography.MD5CryptoServiceProvider hashmd5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
               keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
            }
            else
               keyArray = UTF8Encoding.UTF8.GetBytes(key);

            TripleDESCryptoServiceProvider tdes = new System.Security.Cryptography.TripleDESCryptoServiceProvider()
            {
               Key = keyArray,
               Mode = System.Security.Cryptography.CipherMode.ECB,
               Padding = System.Security.Cryptography.PaddingMode.PKCS7
            };
            
            ICryptoTransform cTransform = tdes.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            finalString = Convert.ToBase64String(resultArray, 0, resultArray.Length);
         } // else return empty string

         return finalString;
      }
   }
}
