/*
 * Returns the SHA-256 of the UTF-8 bytes of text as 64 lowercase hex digits.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Velrivel.Core.PCL
{
    public static class DataHelper
    {
        public static string PasswordHash(string text) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }
}
