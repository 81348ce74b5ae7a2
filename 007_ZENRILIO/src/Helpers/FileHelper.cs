using System.IO;
using System.Text;
using ZENRILIO.Generics;

namespace ZENRILIO.Helpers
{
    public class FileHelper : Singleton<FileHelper>
    {
        /// <summary>
        /// Reads a whole text file as UTF-8; a missing file throws, as File.ReadAllText does.
        /// </summary>
        public string ReadAllText(string path)
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }
    }
}
