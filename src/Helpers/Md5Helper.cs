/*
 * Hashes the UTF-8 bytes of a text with MD5 and returns the 16-byte digest as 24 Base64
 * characters; null, empty or whitespace-only text yields null.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Presentation_App.Helpers
{
    public static class Md5Helper
    {
        public static string GetMd5(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;

            byte[] checkSum;
            using (MD5 md5 = MD5.Create())
            {
                checkSum = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text));
            }
            return Convert.ToBase64String(checkSum);
        }
    }
}
