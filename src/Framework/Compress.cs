/*
 * Compresses and decompresses data with the LZMA encoder and decoder, reading from a file or an
 * in-memory byte array and always writing to a file. Each compressed file starts with the 5
 * property bytes the encoder writes. Those are followed by the uncompressed length as an 8-byte
 * value in BitConverter's machine byte order, and then by the LZMA data. Both decompress methods
 * read that header back in the same order.
 */
using System;
using System.IO;
using SevenZip.Compression.LZMA;

namespace Framework
{
	public static class Compress
	{
		public static void CompressFileLZMA(string inFile, string outFile)
		{
			Encoder coder = new Encoder();
			using FileStream input = new FileStream(inFile, FileMode.Open);
			using FileStream output = new FileStream(outFile, FileMode.Create);

			coder.WriteCoderProperties(output);

			// The length goes after the properties so the decoder knows how many bytes to rebuild;
			// the decompress methods expect exactly this layout.
			output.Write(BitConverter.GetBytes(input.Length), 0, 8);
			coder.Code(input, output, input.Length, -1, null);
			output.Flush();
			output.Close();
			input.Close();
		}

		public static void CompressBinaryStreamLZMA(byte[] bytes, string outFile)
		{
			Encoder coder = new Encoder();
			MemoryStream input = new MemoryStream(bytes);
			using FileStream output = new FileStream(outFile, FileMode.Create);

			coder.WriteCoderProperties(output);

			output.Write(BitConverter.GetBytes(input.Length), 0, 8);
			coder.Code(input, output, input.Length, -1, null);
			output.Flush();
			output.Close();
			input.Close();
		}

		public static void DecompressFileLZMA(string inFile, string outFile)
		{
			Decoder coder = new Decoder();
			using FileStream input = new FileStream(inFile, FileMode.Open);
			using FileStream output = new FileStream(outFile, FileMode.Create);

			// Header reads must mirror the writer: 5 property bytes first, then the 8-byte length.
			byte[] properties = new byte[5];
			input.Read(properties, 0, 5);

			byte[] fileLengthBytes = new byte[8];
			input.Read(fileLengthBytes, 0, 8);
			long fileLength = BitConverter.ToInt64(fileLengthBytes, 0);

			coder.SetDecoderProperties(properties);
			// Decoding stops once fileLength bytes have been written to output.
			coder.Code(input, output, input.Length, fileLength, null);
			output.Flush();
			output.Close();
			input.Close();
		}

		public static void DecompressBinaryStreamLZMA(byte[] bytes, string outFile)
		{
			Decoder coder = new Decoder();
			MemoryStream input = new MemoryStream(bytes);
			using FileStream output = new FileStream(outFile, FileMode.Create);

			byte[] properties = new byte[5];
			input.Read(properties, 0, 5);

			byte[] fileLengthBytes = new byte[8];
			input.Read(fileLengthBytes, 0, 8);
			long fileLength = BitConverter.ToInt64(fileLengthBytes, 0);

			coder.SetDecoderProperties(properties);
			coder.Code(input, output, input.Length, fileLength, null);
			output.Flush();
			output.Close();
			input.Close();
		}
	}
}
