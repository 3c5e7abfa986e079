using System;
using System.Security.Cryptography;
using System.Text;

namespace Rensavio.Common.Hash.Standard
{
    public static class Md5Generator
    {
        public static string GenerateMd5Hash(this string textToHash, string saltText = "")
        {
            // Input is trimmed and lowercased first, so " Abc" and "abc" give the same hash; a
            // null input throws here.
            textToHash = textToHash.Trim().ToLower();
            var saltedTextToHash = String.IsNullOrWhiteSpace(saltText) ? 
                textToHash : textToHash + saltText;

            using (var md5 = MD5.Create())
            {
                var data = md5.ComputeHash(Encoding.UTF8.GetBytes(saltedTextToHash));

                // Create a new Stringbuilder to collect the bytes
                // and create a string.
                var builder = new StringBuilder();

                // Loop through each byte of the hashed data 
                // and format each one as a hexadecimal string.
                foreach (var t in data)
                {
                    // Each byte becomes two lowercase hex digits, so the 16-byte digest yields 32
                    // characters.
                    builder.Append(t.ToString("x2"));
                }

                // Return the hexadecimal string.
                return builder.ToString().ToLower();
            }
        }
    }
}
