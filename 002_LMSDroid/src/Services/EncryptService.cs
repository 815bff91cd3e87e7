/*
 * Encrypts a string with a fixed RSA public key and returns the ciphertext as URL-encoded Base64
 * text; random padding makes each call's output different.
 */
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
            using (var rsaCryptoServiceProvider = new RSACryptoServiceProvider(2048))
            {

                rsaCryptoServiceProvider.FromXmlString("<RSAKeyValue><Modulus>rCZst2jFKC2aJTp2a4lA9ohdaLQss5SW1ukqQxcFjS+S0BKMUZWNcJtDtQSXTZPh5wQaX8/4xdzrOpShsZS9ZzZdoSgrE7nSeszbuB8UeOVfBiCvx088Hq7TBaHNA9VmS0R/NtbLNIRGrIJDSAx6KbdgbIEuM7o9PCG4p/uDtuVvD0QXt0m3kE5IBMg1o5ThIqSnKInvftuYvuRy8iAnFDzQGTzNbYUlRJyp5zr4mkl4RFGT2BRJlKbiDqBiPoBQMmvMWzJeec2V6ESjhtZH4JASdnZY8FW7aWbgVltgeC7TqDFO0H+py986L8TCJNao7KNdnmHrQMCFprolqfRmkw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");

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
