/*
 * Converts text to and from a compact Base64 string. The encoded form is four bytes holding the
 * UTF-8 byte count, in BitConverter's byte order, followed by the gzip data, all Base64 encoded.
 * DecompressString reads that prefix to size its output buffer.
 */
namespace GeniusExcel.Core.Helpers
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Text;

    /// <summary>
    ///     Summary description for StringCompressor
    /// </summary>
    internal static class StringCompressor
    {
        /// <summary>Compresses the string.</summary>
        /// <param name="text">The text.</param>
        public static string CompressString(string text)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(text);
            var memoryStream = new MemoryStream();
            // leaveOpen set to true keeps memoryStream usable after the gzip stream is disposed,
            // and disposing the gzip stream first writes out its final compressed block.
            using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
            {
                gZipStream.Write(buffer, 0, buffer.Length);
            }

            memoryStream.Position = 0;

            var compressedData = new byte[memoryStream.Length];
            memoryStream.Read(compressedData, 0, compressedData.Length);

            var gZipBuffer = new byte[compressedData.Length + 4];
            Buffer.BlockCopy(compressedData, 0, gZipBuffer, 4, compressedData.Length);
            // Example: "abc" is 3 UTF-8 bytes, so the prefix holds 3 and the gzip data starts at
            // offset 4.
            Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gZipBuffer, 0, 4);
            return Convert.ToBase64String(gZipBuffer);
        }

        /// <summary>Decompresses the string.</summary>
        /// <param name="compressedText">The compressed text.</param>
        public static string DecompressString(string compressedText)
        {
            byte[] gZipBuffer = Convert.FromBase64String(compressedText);
            using (var memoryStream = new MemoryStream())
            {
                int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
                memoryStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

                var buffer = new byte[dataLength];

                memoryStream.Position = 0;
                using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                {
                    int offset = 0;
                    int read;
                    // Read may return fewer bytes than requested, so the loop keeps reading until
                    // the buffer holds dataLength bytes or the stream ends.
                    while (offset < buffer.Length && (read = gZipStream.Read(buffer, offset, buffer.Length - offset)) > 0)
                    {
                        offset += read;
                    }
                }

                return Encoding.UTF8.GetString(buffer);
            }
        }
    }
}
