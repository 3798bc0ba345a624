/*
 * xUnit checks of Form1: PreprocessImage must turn each pixel black or white by brightness, and
 * Alt+1 must pin the window on top and unpin it on the second press, each time with a message box.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
            // Grey 128 stays black and 129 turns white, so the cut is strictly above 128.
            source.SetPixel(1, 0, Color.FromArgb(129, 129, 129));
            // Red 200 alone exceeds 128 yet the pixel must be black, so a weighted brightness is
            // expected rather than any single channel.
            source.SetPixel(2, 0, Color.FromArgb(200, 100, 50));
            source.SetPixel(3, 0, Color.FromArgb(0, 0, 255));

            Bitmap result = Form1.PreprocessImage(source);

            Assert.Equal(Color.Black.ToArgb(), result.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.White.ToArgb(), result.GetPixel(1, 0).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), result.GetPixel(2, 0).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), result.GetPixel(3, 0).ToArgb());
        }

        // Needs a display (test.sh).
        [Fact]
        public void AltOnePinsTheWindowThenUnpinsIt()
        {
            var form = new Form1();
            var processCmdKey = typeof(Form1).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance);
            var seen = new List<string>();
            // The message box waits for a person: read it and close it from a timer of this thread.
            var closer = new Timer { Interval = 200 };
            closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList().ForEach(f =>
            {
                // TopMost is read while the box is open, pairing each pin state with the box's
                // text from its private msgbox_text field.
                seen.Add(form.TopMost + " " + f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                f.Close();
            });
            closer.Start();
            for (int press = 0; press < 2; press++)
                Assert.True((bool)processCmdKey.Invoke(form, new object[] { new Message(), Keys.Alt | Keys.D1 }));
            closer.Stop();
            form.Dispose();

            Assert.Equal(new[] { "True 已置頂", "False 已取消置頂" }, seen);
        }
    }
}
