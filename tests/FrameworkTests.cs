/*
 * Checks two framework helpers by round trips: a save string through EncryptDecipherTool, and a
 * generated file through Compress's LZMA file calls.
 */
using System;
using System.IO;
using Framework;
using Xunit;

// The engine stand-in keeps one scene per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void SaveTextEncryptsAndDecipheresBack()
        {
            // The Chinese key and value check that non-ASCII characters survive the round trip.
            const string save = "{\"PlayerSave\":{\"Coin\":\"1500\",\"Diamond\":50,\"Level\":2},\"名字\":\"兔子\"}";

            string encrypted = EncryptDecipherTool.Encrypt(save);

            // The cipher text must not show the plain key Coin.
            Assert.DoesNotContain("Coin", encrypted);
            Assert.Equal(save, EncryptDecipherTool.Decipher(encrypted));
        }

        [Fact]
        public void CompressedFileDecompressesToTheSameBytes()
        {
            string dir = Directory.CreateTempSubdirectory("lzma").FullName;
            var data = new byte[100000];
            for (int i = 0; i < data.Length; i++)
            {
                // A fixed, repeated pattern, so the compressed file must come out smaller than the
                // 100000 input bytes.
                data[i] = (byte)(i * i % 251 % (1 + i % 7));
            }
            File.WriteAllBytes(Path.Combine(dir, "in.bin"), data);

            Compress.CompressFileLZMA(Path.Combine(dir, "in.bin"), Path.Combine(dir, "in.lzma"));
            Compress.DecompressFileLZMA(Path.Combine(dir, "in.lzma"), Path.Combine(dir, "out.bin"));

            Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "out.bin")));
            Assert.True(new FileInfo(Path.Combine(dir, "in.lzma")).Length < data.Length);
        }
    }
}
