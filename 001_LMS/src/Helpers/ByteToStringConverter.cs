using System;

namespace LMS.Helpers
{
    /// <summary>
    /// Converts from byte[] to string and vice versa. 
    /// </summary>
    public static class ByteToStringConverter
    {
        /// <summary>
        /// Converts the provided string to byte[]
        /// </summary>
        /// <param name="str">The string that will be converted to byte[]</param>
        /// <returns>byte[]</returns>
        public static byte[] GetBytes(this string str)
        {
            var bytes = new byte[str.Length*2];
            Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);

            return bytes;
        }

        /// <summary>
        /// Converts the provided byte[] to string
        /// </summary>
        /// <param name="bytes">The byte[] that will be converted to string</param>
        /// <returns>string</returns>
        public static string GetString(this byte[] bytes)
        {
            var chars = new char[bytes.Length/2];
            Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);

            return new string(chars);
        }
    }
}
