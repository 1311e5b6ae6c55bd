/*
 * Reads a chunked HTTP body by giving each chunk's size to the SizedStream base as its remaining
 * count.
 */
using System;
using System.IO;
using System.Text;
namespace TORLATIA.Net.CSGFNet
{
    /**
     * read-only HTTP body in chunked transfer coding: each chunk is read as a sized part.
     */
    public class ChunkedStream : SizedStream
    {
        private bool started;
        private bool ended;

        public ChunkedStream(Stream strm, GFNetHTTP owner) : base(strm, 0, owner)
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // When a chunk is used up, the CRLF that ends it is skipped (there is none before the
            // first chunk). Then the hex size line is parsed, ignoring any extension after ';'.
            // For example, "1a;x" gives 26 bytes.
            if (remain <= 0 && !ended)
            {
                if (started)
                {
                    ReadLine();
                }
                started = true;
                string line = ReadLine().Split(';')[0].Trim();
                remain = Convert.ToInt32(line, 16);
                // A zero size ends the body, and the trailer lines are skipped up to the empty
                // line.
                if (remain == 0)
                {
                    ended = true;
                    while (ReadLine().Length > 0)
                    {
                    }
                }
            }
            return base.Read(buffer, offset, count);
        }

        private string ReadLine()
        {
            StringBuilder sb = new StringBuilder();
            int c;
            // Reads up to an LF or the end of the stream and drops CRs. At the end of the stream
            // it returns what it has read, which can be empty.
            while ((c = strm.ReadByte()) >= 0 && c != '\n')
            {
                if (c != '\r')
                {
                    sb.Append((char)c);
                }
            }
            return sb.ToString();
        }
    }
}
