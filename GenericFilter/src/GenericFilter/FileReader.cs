using System;
using System.Collections.Generic;
using System.IO;
using GenericFilter.Interfaces;

namespace GenericFilter
{
	internal class FileReader : IFileReader
	{
		private string inputFile;

		/// <summary>
		/// Static, so all instances share one read position and chunk limit. Each constructor
		/// resets them.
		/// </summary>
		static int posWas = 0;
		static long maxChunkSize = Int64.MaxValue; //sizing limit for reads, set to max

		public FileReader(string filename, long maxChunk = Int64.MaxValue)
		{
			inputFile = filename;
			maxChunkSize = maxChunk;
			posWas = 0;
		}

		/// <summary>
		/// Returns only complete lines appended since the last call. An empty queue means no new
		/// data.
		/// </summary>
		public Queue<string> GetDataList()
		{
			var buffer = GetDataBufferFromFile();
			var inputDataQueue = new Queue<string>();

			if (buffer == null || buffer.Length == 0)
			{
				return inputDataQueue;
			}

			var ms = new MemoryStream(buffer);
			var sr = new StreamReader(ms);

			while (!sr.EndOfStream)
			{
				inputDataQueue.Enqueue(sr.ReadLine());
			}
			// Advances by the bytes consumed, so a trailing partial line is picked up on a later
			// call.
			posWas += buffer.Length;

			return inputDataQueue;
		}

		private byte[] GetDataBufferFromFile()
		{
			using (var fs = new FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{

				var fileLength = fs.Length;

				if (fileLength > posWas)
				{
					// The scan steps back from the chunk's last byte to the last '\n', which ends
					// both CRLF and LF lines, and keeps everything through it. Example: with
					// posWas 0, the 6 bytes "ab\r\ncd" stop at the '\n' at 3, so "ab\r\n" is
					// returned and "cd" waits. With no complete line yet, nothing is returned.
					long toRead = fileLength - posWas > maxChunkSize ? maxChunkSize : (fileLength - posWas);
					fs.Seek(posWas + toRead - 1, SeekOrigin.Begin);
					while (fs.ReadByte() != '\n')
					{
						if (fs.Position - 2 < posWas)
							return null;
						fs.Seek(-2, SeekOrigin.Current);
					}
					toRead = fs.Position - posWas;

					var read = new byte[toRead];
					fs.Position = posWas;
					fs.Read(read, 0, (int)toRead);
					return read;
				}
				else
				{
					return null;
				}
			}
		}
	}
}
