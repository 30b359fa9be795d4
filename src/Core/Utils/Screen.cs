/*
 * Captures device screens as RGB pixel data, finds a template image within a capture, and reads
 * text from a region by running the TesseractPath program on it.
 */
using System;
using System.Configuration;
using System.IO;
using System.Text;
using StbImageSharp;

namespace Core.Utils
{
    public static class Screen
    {
        /// <summary>
        /// Largest allowed difference per colour channel, on the 0 to 255 scale.
        /// </summary>
        private const int Tolerance = 8;

        public static ImageResult Capture(string serial) =>
            ImageResult.FromMemory(Adb.RunBytes(serial, "exec-out", "screencap", "-p"), ColorComponents.RedGreenBlue);

        public static ImageResult Load(string path) =>
            ImageResult.FromMemory(File.ReadAllBytes(path), ColorComponents.RedGreenBlue);

        // Centre of the first place where part appears on screen, or null.
        public static (int X, int Y)? Find(ImageResult screen, ImageResult part)
        {
            int pw = part.Width, ph = part.Height;
            // Five quick checks at the corners and the centre; for a 10x6 image these are pixels
            // 0, 9, 35, 50 and 59.
            var samples = new[] { 0, pw - 1, ph / 2 * pw + pw / 2, (ph - 1) * pw, ph * pw - 1 };
            for (var y = 0; y <= screen.Height - ph; y++)
            for (var x = 0; x <= screen.Width - pw; x++)
            {
                // A full compare runs only when all the samples match.
                if (Matches(screen, part, x, y, samples) && Matches(screen, part, x, y, null))
                    return (x + pw / 2, y + ph / 2);
            }
            return null;
        }

        private static bool Matches(ImageResult screen, ImageResult part, int x, int y, int[] pixels)
        {
            var count = pixels?.Length ?? part.Width * part.Height;
            for (var i = 0; i < count; i++)
            {
                var p = pixels?[i] ?? i;
                // Pixel p lies at row p / width and column p % width of part; with three bytes per
                // pixel, this gives its offset in screen.
                var s = ((y + p / part.Width) * screen.Width + x + p % part.Width) * 3;
                for (var c = 0; c < 3; c++)
                {
                    if (Math.Abs(screen.Data[s + c] - part.Data[p * 3 + c]) > Tolerance) return false;
                }
            }
            return true;
        }

        public static string ReadText(ImageResult screen, int x, int y, int width, int height)
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ppm");
            using (var ppm = File.Create(file))
            {
                // Binary PPM header; rows of 3-byte RGB pixels follow, copied straight from the
                // screen data.
                ppm.Write(Encoding.ASCII.GetBytes($"P6\n{width} {height}\n255\n"));
                for (var row = y; row < y + height; row++)
                    ppm.Write(screen.Data, (row * screen.Width + x) * 3, width * 3);
            }
            try
            {
                // The stdout output name makes tesseract print the text instead of writing a file.
                var text = Encoding.UTF8.GetString(ExternalProgram.Run(ConfigurationManager.AppSettings["TesseractPath"], [file, "stdout"]));
                return text.Trim();
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
