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
					// Lines must end in CRLF. The scan steps back from the chunk end to the last
					// '\r' and keeps everything through its '\n'. Example: with posWas 0, the 6
					// bytes "ab\r\ncd" stop the scan after the '\r' at 2. toRead becomes 4, so
					// "ab\r\n" is returned and "cd" waits.
					long toRead = fileLength - posWas > maxChunkSize ? maxChunkSize : (fileLength - posWas);
					var start = posWas + toRead;
					fs.Seek(start, SeekOrigin.Current);
					int c;
					while ((c = fs.ReadByte()) != '\r') //seek read backwards until crlf
					{
						fs.Seek(-2, SeekOrigin.Current); 
					}
					toRead -= ((start - fs.Position) - 1); //don't include that last crlf byte pair
					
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
