/*
 * Fills a buffer with an exact number of bytes from a stream, looping because one Read call may
 * return fewer bytes than requested.
 */
using System;
using System.IO;
namespace DilatometerOptionController
{
    public static class StreamUtil
    {
        public static void ReadExactly(Stream input, byte[] buffer, int bytesToRead)
        {
            int read = 0;
            while (read < bytesToRead)
            {
                int length = input.Read(buffer, read, bytesToRead - read);
                // A zero-length read means the stream has ended; for example, asking for 10 bytes
                // with 9 read reports 1 byte left.
                if (length == 0)
                {
                    throw new EndOfStreamException
                    (String.Format("End of stream reached with {0} byte{1} left to read.",
                                   bytesToRead - read,
                                   bytesToRead - read != 1 ? "s" : ""));
                }
                read += length;
            }
        }
    }
}
