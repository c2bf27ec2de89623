/*
 * Writes a stream's bytes as a binary literal, X'...', holding their Base64 text.
 */
namespace Linq2Rest.Provider.Writers
{
    using System;
    using System.IO;

    internal class StreamValueWriter : ValueWriterBase<Stream>
    {
        public override string Write(object value)
        {
            var stream = (Stream) value;

            // Seekable streams are rewound so all their data is written; other streams are copied
            // only from their current position.
            if (stream.CanSeek)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }

            byte[] bytes;
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                bytes = buffer.ToArray();
            }
            var base64 = Convert.ToBase64String(bytes);
            return string.Format("X'{0}'", base64);
        }
    }
}
