using System;
using System.Security.Cryptography;
using System.Text;

namespace Rensavio.Common.Hash.Standard
{
    public static class SHA256Generator
    {
        public static string GenerateSHA256(this string plainText, string saltText = "")
        {
            plainText = plainText.Trim().ToLower();
            // After trimming, blank input comes back as an empty string without being hashed.
            if (string.IsNullOrWhiteSpace(plainText))
            {
                return plainText;
            }

            // A whitespace-only salt is ignored, so it hashes the same as passing no salt.
            if (string.IsNullOrWhiteSpace(saltText))
            {
                return Encode(plainText);
            }

            return Encode(plainText + saltText);
        }

        private static string Encode(string dataToHash)
        {
            if (string.IsNullOrWhiteSpace(dataToHash))
            {
                return string.Empty;
            }

            byte[] hashedData;
            using (var sha256 = new SHA256Managed())
            {
                hashedData = sha256.ComputeHash(Encoding.UTF8.GetBytes(dataToHash));
            }

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            var builder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            foreach (var t in hashedData)
            {
                // Two lowercase hex digits per byte turn the 32-byte digest into 64 characters.
                builder.Append(t.ToString("x2"));
            }

            // Return the hexadecimal string.
            return builder.ToString();
        }
    }
}
