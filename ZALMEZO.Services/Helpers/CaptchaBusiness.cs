/*
 * Renders a random code as a PNG and returns the image bytes, the content type and the plain code,
 * so a later answer can be compared against it. Characters come from the cryptographic generator
 * and are drawn in a 32-pixel bold italic serif font. System.Random only places them and scatters
 * 15 noise lines and 100 noise pixels in the same color as the code.
 */
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.Items;
using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZALMEZO.Services.Helpers
{
    public class CaptchaBusiness
    {
        public CaptchaBusiness(CaptchaOptionsItem captchaOptions)
        {
            this.imageWidth = captchaOptions.ImageWidth;
            this.imageHeight = this.imageHeight;
            this.captchaCodeLength = this.captchaCodeLength;
        }

        private readonly Color bgColor = Color.Black;

        private readonly Color codeColor = Color.YellowGreen;

        private readonly Color obsColor = Color.Black;

        private string contentType = "image/png";

        private int imageWidth = 150;

        private int imageHeight = 50;

        private int captchaCodeLength = 4;

        public (byte[] ImageBytes, string ContentType, string CaptchaCode) GenerateCaptchaImage()
        {
            Random rand = new Random();
            StringBuilder captchaCode = new StringBuilder();

            using (MemoryStream sms = new MemoryStream())
            {
                using (Bitmap bitmap = new Bitmap(this.imageWidth, this.imageHeight))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        using (SolidBrush background = new SolidBrush(Color.White))
                            g.FillRectangle(background, 0, 0, this.imageWidth, this.imageHeight);
                        using (Font font = new Font(FontFamily.GenericSerif, 32, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Pixel))
                        using (SolidBrush codeBrush = new SolidBrush(codeColor))
                        {
                            // The alphabet holds 61 characters: 26 lowercase, 26 uppercase and the
                            // digits 1 to 9, with no zero.
                            for (int i = 0; i < captchaCodeLength; i++)
                            {
                                // The upper bound of GetInt32 is exclusive, so every character of
                                // the alphabet can be chosen.
                                captchaCode.Append("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ123456789".Substring(RandomNumberGenerator.GetInt32(0, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ123456789".Length), 1));
                                // Each character starts 32 pixels right of the previous one, with
                                // a vertical offset of 0 to 11. Four characters start at x 0, 32,
                                // 64 and 96, and glyphs placed at or past the image width are cut
                                // off.
                                g.DrawString(captchaCode[captchaCode.Length - 1].ToString(), font, codeBrush, (float)(i * 32), (float)rand.Next(0, 12));
                            }
                        }

                        using (SolidBrush noiseBrush = new SolidBrush(Color.YellowGreen))
                        using (Pen pen = new Pen(noiseBrush, 1))
                        {
                            // Next excludes its upper bound, so line endpoints fall within 0 to
                            // width minus 2 and 0 to height minus 2.
                            for (int i = 0; i < 15; i++)
                                g.DrawLine(pen, new Point(rand.Next(0, this.imageWidth - 1), rand.Next(0, this.imageHeight - 1)), new Point(rand.Next(0, this.imageWidth - 1), rand.Next(0, this.imageHeight - 1)));
                        }

                        // Coordinates may repeat, so at most 100 distinct pixels change. Here the
                        // ranges cover the full width and height.
                        for (int i = 0; i < 100; i++) 
                            bitmap.SetPixel(rand.Next(this.imageWidth), rand.Next(this.imageHeight), Color.YellowGreen);

                        bitmap.Save(sms, System.Drawing.Imaging.ImageFormat.Png);

                        // ToArray copies the PNG bytes out before the using blocks dispose the
                        // stream, bitmap and graphics on return.
                        return (imageBytes: sms.ToArray(), contentType: this.contentType, captchaCode: captchaCode.ToString());
                    }
                }
            }
        }
    }
}
