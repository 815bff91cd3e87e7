/*
 * Encrypts a string with a fixed RSA public key and returns the ciphertext as URL-encoded Base64
 * text; random padding makes each call's output different.
 */
using LMS.Constants;
using LMS.Interfaces;
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace LMS.Droid.Services
{
    public class EncryptService : IEncryptService
    {
        public string EncryptString(string sourceString)
        {
            using (var rsaCryptoServiceProvider = new RSACryptoServiceProvider(AppConstants.KeySize))
            {

                rsaCryptoServiceProvider.FromXmlString(AppConstants.PublicKey);

                // UnicodeEncoding produces UTF-16 little-endian bytes, two per character. With
                // PKCS#1 v1.5 padding, which false selects over OAEP, input longer than the key's
                // modulus size minus 11 bytes makes Encrypt throw.
                var unicodeEncoding = new UnicodeEncoding();

                // Base64 may contain '+', '/' and '=', which UrlEncode escapes so the result can
                // travel inside a URL.
                return WebUtility.UrlEncode(Convert.ToBase64String(rsaCryptoServiceProvider.Encrypt(unicodeEncoding.GetBytes(sourceString), false)));
            }
        }
    }
}
