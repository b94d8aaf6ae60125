// Stand-in for the LZMA SDK's SevenZip.Compression.LZMA Encoder and Decoder (the LZMA SDK is not available here);
// see README. The coding is SharpCompress's LzmaStream, with its default properties (5 property bytes, raw LZMA data).
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    public class Encoder : IWriteCoderProperties
    {
        public void WriteCoderProperties(Stream outStream)
        {
            byte[] properties = new LzmaStream(LzmaEncoderProperties.Default, false, Stream.Null).Properties;
            outStream.Write(properties, 0, properties.Length);
        }

        // Codes inSize bytes of inStream (all of it when -1); outSize is not needed.
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            using (var lzma = new LzmaStream(LzmaEncoderProperties.Default, false, outStream))
            {
                byte[] buffer = new byte[81920];
                long left = inSize < 0 ? long.MaxValue : inSize;
                int read;
                while (left > 0 && (read = inStream.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
                {
                    lzma.Write(buffer, 0, read);
                    left -= read;
                }
            }
        }
    }

    public class Decoder : ISetDecoderProperties
    {
        byte[] properties;

        public void SetDecoderProperties(byte[] properties)
        {
            this.properties = properties;
        }

        // Writes outSize bytes; the data carry no end mark, so outSize bounds them and inSize is not needed
        // (Framework/Compress.cs passes the whole input's length, header included).
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            using (var lzma = new LzmaStream(properties, inStream, -1, outSize))
            {
                lzma.CopyTo(outStream);
            }
        }
    }
}
