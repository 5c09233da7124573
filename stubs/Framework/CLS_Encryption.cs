// Stand-in for the maker's text encryption (LORVAVEX.MINETRA.CoreFoundation.CLS_Encryption): the
// UTF-8 bytes of the text XOR-ed with a fixed key, in base64.
using System;
using System.Text;

namespace LORVAVEX.MINETRA.CoreFoundation
{
    public static class CLS_Encryption
    {
        static readonly byte[] Key = Encoding.ASCII.GetBytes("MINETRA");

        public static string Encrypt(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] ^= Key[i % Key.Length];
            return Convert.ToBase64String(bytes);
        }
    }
}
