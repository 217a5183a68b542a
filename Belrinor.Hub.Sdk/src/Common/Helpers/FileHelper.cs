/*
 * Computes a file's MD5 as 32 lowercase hex characters.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Belrinor.Hub.Sdk.Common.Helpers
{
    internal static class FileHelper
    {
        /// <summary>
        /// MD5 of the file's content as lowercase hex.
        /// </summary>
        public static string GetMd5HashFromFile(string filePath)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(filePath))
            {
                // BitConverter gives "AB-CD-…", and removing dashes and lowering the case yields
                // "abcd…".
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
