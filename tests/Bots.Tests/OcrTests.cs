/*
 * Checks the screenshot-to-text path: one test captures the browser screen through the shared
 * PririrexAutomation instance, crops and preprocesses it, then runs RunOCRFromBitmap on a Form1
 * built without its constructor and expects the heading text plus a fresh PNG under C:\img. The
 * other test hides the tessdata folder beside the test binaries and expects OCR to throw.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace Bots.Tests
{
    // Needs what PanelTests need (test.sh), and the tessdata and Tesseract libraries that the build puts beside the exe.
    public class OcrTests
    {
        [Fact]
        public async Task OcrReadsTheLoginPageHeadingFromTheScreenshot()
        {
            // GetUninitializedObject skips Form1's constructor, so no window or controls exist;
            // the OCR and preprocessing calls must work without that state.
            var form = (Form1)FormatterServices.GetUninitializedObject(typeof(Form1));
            var bot = PririrexAutomation.GetInstance();
            Bitmap preprocessed;
            try
            {
                Image photo = await bot.GetImageAsync();
                // Only the top-left 500 by 500 pixels are read, where the heading is expected.
                preprocessed = Form1.PreprocessImage(bot.CropImage(photo, new Rectangle(0, 0, 500, 500)));
            }
            finally
            {
                // The shared browser is closed in finally so later tests can open a new one even
                // if the capture throws.
                bot.Close();
            }

            // The confidence dialog waits for a person: close it from a timer of this thread.
            var closer = new Timer { Interval = 200 };
            // A Windows Forms timer ticks on this thread's message loop, which the modal dialog
            // keeps pumping, so every 200 ms any open form whose type name contains MessageBox is
            // closed.
            closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList().ForEach(f => f.Close());
            closer.Start();
            // The start time is set back one second so a file written in the same second still
            // passes the timestamp check.
            var started = DateTime.Now.AddSeconds(-1);
            string text = form.RunOCRFromBitmap(preprocessed);
            closer.Stop();

            // Spaces are removed first because OCR may put them between the characters.
            Assert.Contains("會員登入", text.Replace(" ", ""));
            Assert.Contains(new DirectoryInfo(@"C:\img").GetFiles("*.png"), f => f.LastWriteTime >= started);
        }

        [Fact]
        public void OcrWithoutTessdataBesideTheExeThrows()
        {
            var form = (Form1)FormatterServices.GetUninitializedObject(typeof(Form1));
            string tessdata = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tessdata");
            // tessdata is renamed rather than deleted, and the finally block renames it back so
            // later tests still find it.
            Directory.Move(tessdata, tessdata + ".away");
            try
            {
                Assert.Throws<DirectoryNotFoundException>(() => form.RunOCRFromBitmap(new Bitmap(10, 10)));
            }
            finally
            {
                Directory.Move(tessdata + ".away", tessdata);
            }
        }
    }
}
