/*
 * Image helpers that scale an image to fit a box while keeping its aspect ratio, and save an image
 * with a chosen quality using the encoder that matches the file name's MIME type.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using System.Web; // fuer MimeMap


namespace brideTor
{
    public static class Bild
    {
        public static Image SkaliereBild(Image bild, int maxWidth, int maxHeight)
        {
            double widthFaktor = (double)maxWidth / bild.Width;
            double heightFaktor = (double)maxHeight / bild.Height;

            // The smaller factor keeps both sides within bounds. It can exceed 1, so small images
            // are enlarged. For example, 400x200 into 100x100 gives a factor of 0.25 and a 100x50
            // result.
            double skalierung = Math.Min(widthFaktor, heightFaktor);
            int width = (int)(bild.Width * skalierung);
            int height = (int)(bild.Height * skalierung);

            Bitmap newImage = new Bitmap(width, height);
            using (Graphics graphDrw = Graphics.FromImage(newImage))
            {
                graphDrw.DrawImage(bild, 0, 0, width, height);
            }

            return newImage;
        }

        public static bool SpeichereBild(Image bild, string dateiname, long qualitaet = 80L)
        {
            // The encoder is picked from the file extension's MIME type; an extension with no
            // matching GDI+ encoder returns false without saving.
            ImageCodecInfo codecInfo = GetEncoder(MimeMapping.GetMimeMapping(dateiname));

            if (codecInfo == null) return false;

            using (EncoderParameters encoderParameters = new EncoderParameters(1))
            {
                encoderParameters.Param[0] = new EncoderParameter(Encoder.Quality, qualitaet);
                try
                {
                    bild.Save(dateiname, codecInfo, encoderParameters);
                    return true;
                }
                catch
                {
                    // Any save error is reported only as false.
                    return false;
                }
            }
        }

        private static ImageCodecInfo GetEncoder(string mimeType)
        {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            for (int j = 0; j < encoders.Length; j++)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }
    }
}
