using System;
using System.IO;
using System.IO.Compression;
using System.Text;
namespace TORLATIA.Util
{
    public static class Zipper
    {
        public static byte[] Encode(string str, Encoding charset)
        {
            MemoryStream os = new MemoryStream();
            using (GZipStream zs = new GZipStream(os, CompressionMode.Compress))
            {
                byte[] data = charset.GetBytes(str);
                zs.Write(data, 0, data.Length);
            }
            return os.ToArray();
        }

        public static string EncodeB64(string str, Encoding charset)
        {
            return Convert.ToBase64String(Encode(str, charset));
        }

        public static byte[] Decode(byte[] data)
        {
            MemoryStream os = new MemoryStream();
            using (GZipStream zs = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            {
                zs.CopyTo(os);
            }
            return os.ToArray();
        }

        public static byte[] DecodeB64(string str)
        {
            return Decode(Convert.FromBase64String(str));
        }
    }
}
