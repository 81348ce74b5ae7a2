using System;
using System.IO;
using System.Linq;
using System.Text;
using ZENRILIO.Generics;

namespace ZENRILIO.Helpers
{
    public class FileHelper : Singleton<FileHelper>
    {
        /// <summary>
        /// Signatures (first bytes) of the binary file types that are recognised.
        /// </summary>
        private static readonly (string Extension, byte[] Signature)[] _signatures =
        {
            ("png", new byte[] { 0x89, 0x50, 0x4E, 0x47 }),
            ("jpg", new byte[] { 0xFF, 0xD8, 0xFF }),
            ("gif", new byte[] { 0x47, 0x49, 0x46, 0x38 }),
            ("bmp", new byte[] { 0x42, 0x4D }),
            ("ico", new byte[] { 0x00, 0x00, 0x01, 0x00 }),
            ("pdf", new byte[] { 0x25, 0x50, 0x44, 0x46 }),
            ("zip", new byte[] { 0x50, 0x4B, 0x03, 0x04 }),
            ("exe", new byte[] { 0x4D, 0x5A }),
            ("rar", new byte[] { 0x52, 0x61, 0x72, 0x21 }),
            ("gz", new byte[] { 0x1F, 0x8B }),
        };

        private static readonly string[] _imageExtensions = { "png", "jpg", "gif", "bmp", "ico" };

        /// <summary>
        /// Reads a whole text file as UTF-8; a missing file throws, as File.ReadAllText does.
        /// </summary>
        public string ReadAllText(string path)
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }

        /// <summary>
        /// The type of the content from its first bytes ("png", "pdf", ...), or "" when it is none
        /// of the known binary types.
        /// </summary>
        public string GetFileExtention(byte[] content)
        {
            if (content == null)
                return string.Empty;

            return _signatures.FirstOrDefault(x => content.Length >= x.Signature.Length && content.Take(x.Signature.Length).SequenceEqual(x.Signature)).Extension ?? string.Empty;
        }

        public bool IsImageFile(string extension)
        {
            return _imageExtensions.Contains(extension);
        }

        /// <summary>
        /// True when the name is a plain file name: not empty, no folder part, no characters a file
        /// name can't hold, and not only dots.
        /// </summary>
        public bool CleanFileName(string fileName)
        {
            return !string.IsNullOrWhiteSpace(fileName)
                && fileName.IndexOfAny(Path.GetInvalidFileNameChars().Concat(new[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' }).ToArray()) < 0
                && fileName.Trim('.').Length > 0;
        }
    }
}
