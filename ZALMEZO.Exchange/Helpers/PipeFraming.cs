using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace ZALMEZO.Exchange.Helpers
{
    /// <summary>
    /// One message on a pipe: its length (4 bytes, little-endian) and its UTF-8 text. Pipes are
    /// byte streams here (Unix sockets), so each message carries its own length.
    /// </summary>
    internal static class PipeFraming
    {
        public static async Task WriteAsync(Stream stream, string message)
        {
            var bytes = Encoding.UTF8.GetBytes(message ?? string.Empty);
            await stream.WriteAsync(BitConverter.GetBytes(bytes.Length));
            await stream.WriteAsync(bytes);
            await stream.FlushAsync();
        }

        public static async Task<string> ReadAsync(Stream stream)
        {
            var length = new byte[4];
            await stream.ReadExactlyAsync(length);
            var bytes = new byte[BitConverter.ToInt32(length)];
            await stream.ReadExactlyAsync(bytes);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
