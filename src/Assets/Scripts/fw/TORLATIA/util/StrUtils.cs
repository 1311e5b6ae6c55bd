using System;
using System.IO;
using System.Text;
namespace TORLATIA.Util
{
    public static class StrUtils
    {
        public static void Write(Stream s, byte[] data)
        {
            s.Write(data, 0, data.Length);
        }

        /**
         * fills the buffer unless the stream ends first.
         * @return bytes read, -1 at the end of the stream
         */
        public static int Read(Stream s, byte[] data)
        {
            int n = 0;
            while (n < data.Length)
            {
                int k = s.Read(data, n, data.Length - n);
                if (k <= 0)
                {
                    break;
                }
                n += k;
            }
            return n == 0 && data.Length > 0 ? -1 : n;
        }

        /**
         * lowercase hex of the lowest width digits, zero-padded.
         */
        public static byte[] ToHexBytes(long v, int width)
        {
            return Encoding.ASCII.GetBytes(v.ToString("x16").Substring(16 - width));
        }

        public static long HexToLong(byte[] data, int off, int len)
        {
            return Convert.ToInt64(Encoding.ASCII.GetString(data, off, len), 16);
        }

        public static bool IsNull(string s)
        {
            return string.IsNullOrEmpty(s);
        }

        public static string GetString(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }
    }
}
