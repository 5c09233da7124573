// Stand-in for the maker's image helper (LORVAVEX.EVRERA.Clases.CLS_Image).
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace LORVAVEX.EVRERA.Clases
{
    public static class CLS_Image
    {
        public static byte[] ConvertImageToByteArray(Image image, ImageFormat format)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, format);
                return stream.ToArray();
            }
        }
    }
}
