using System.Drawing;
using Xunit;

namespace Bots.Tests
{
    public class Form1Tests
    {
        [Fact]
        public void PreprocessImageThresholdsLumaStrictlyAbove128()
        {
            var source = new Bitmap(4, 1);
            source.SetPixel(0, 0, Color.FromArgb(128, 128, 128));
            source.SetPixel(1, 0, Color.FromArgb(129, 129, 129));
            source.SetPixel(2, 0, Color.FromArgb(200, 100, 50));
            source.SetPixel(3, 0, Color.FromArgb(0, 0, 255));

            Bitmap result = Form1.PreprocessImage(source);

            Assert.Equal(Color.Black.ToArgb(), result.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.White.ToArgb(), result.GetPixel(1, 0).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), result.GetPixel(2, 0).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), result.GetPixel(3, 0).ToArgb());
        }
    }
}
