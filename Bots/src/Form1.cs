/*
 * Wires the buttons on the control panel to browser automation obtained from
 * PririrexAutomation.GetInstance, and shows each result in a message box that stays on top of other
 * windows. Most handlers follow the same order: get the automation object, await one of its
 * operations, show the result, then call Close. The four game handlers log in and run a demo
 * without calling Close. The OCR path takes a page image, crops it, turns it into black and white,
 * saves it as a PNG and passes that file to Tesseract.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Support.UI;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Tesseract;
using Keys = System.Windows.Forms.Keys;

namespace Bots
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Alt+1 is caught here, before any focused control sees it, so it toggles pinning from
            // anywhere in the form.
            if (keyData == (Keys.Alt | Keys.D1))
            {
                TopMost = !TopMost; // 切換 TopMost 狀態
                string statusMessage = TopMost ? "已置頂" : "已取消置頂";

                ShowResultMessage(statusMessage, "視窗狀態");
                // Returning true stops the key from being passed on to the focused control.
                return true; // 表示這個按鍵已被處理
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The owner window is TopMost, so the dialog appears above other windows even when this
        /// form itself is pinned on top. A null result is shown as an empty message.
        /// </summary>
        public void ShowResultMessage(string result, string title = "")
        {
            // 創建一個看不見的隱藏母視窗
            using var parentForm = new Form
            {
                TopMost = true,
                StartPosition = FormStartPosition.CenterScreen
            };

            // 使用該隱藏視窗顯示 MessageBox
            MessageBox.Show(parentForm, result ?? "", title);
        }

        public DialogResult ShowEventResultMessage(string result)
        {
            using var parentForm = new Form
            {
                TopMost = true,
                StartPosition = FormStartPosition.CenterScreen
            };
            return MessageBox.Show(parentForm, "選到：" + result, "結果");
        }

        /// <summary>
        /// Logs into the page at url with a fresh Chrome session and polls for up to 5 seconds for
        /// any element with targetClass. It returns true once one appears and false on timeout. The
        /// using declaration quits the driver on every return path.
        /// </summary>
        public async Task<bool> CheckClassWithSelenium(string url, string targetClass)
        {
            var options = new ChromeOptions();
            using IWebDriver driver = new ChromeDriver(options);

            driver.Navigate().GoToUrl(url);
            // This fixed one-second pause gives the login form time to render before the XPath
            // lookups run.
            Thread.Sleep(1000);

            driver.FindElement(By.XPath("//input[contains(@class, 'el-input__inner') and @type='email']")).SendKeys("sample.user@mail.example");
            driver.FindElement(By.XPath("//input[contains(@class, 'el-input__inner') and @type='password']")).SendKeys("<PASSWORD>");
            driver.FindElement(By.XPath("//button[text()='登入']")).Click();

            try
            {
                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(5));

                wait.Until(d => {
                    return d.FindElements(By.ClassName(targetClass)).Count > 0;
                });

                // The search is repeated after the wait, so the result reflects the page as it is
                // after the wait succeeded.
                return driver.FindElements(By.ClassName(targetClass)).Count > 0;
            }
            catch (WebDriverTimeoutException)
            {
                return false;
            }
        }

        //轉盤
        private async void button1_Click(object sender, EventArgs e)
        {
            PririrexAutomation bot = PririrexAutomation.GetInstance();
            string result = await bot.RunSpinnerText("https://core.pririrex.example/Game/Spinner");
            ShowResultMessage(result, "轉盤結果");
            bot.Close();
        }

        private void Form1_Load(object sender, EventArgs e)
        {

        }

        private async void bt_VocabularyDrill_Click(object sender, EventArgs e)
        {
            PririrexAutomation? bot = PririrexAutomation.GetInstance();

            await bot.Login("demo.user@mail.example", "<PASSWORD>");
            // Each game button logs in first and then passes its game page and 300 to DemoURL.
            // Close is not called afterwards in any of the four game handlers.
            await bot.DemoURL("https://core.pririrex.example/Game/Vocabulary", 300);
        }

        private async void bt_1A2B_Click(object sender, EventArgs e)
        {
            PririrexAutomation? bot = PririrexAutomation.GetInstance();

            await bot.Login("demo.user@mail.example", "<PASSWORD>");
            await bot.DemoURL("https://core.pririrex.example/Game/ABB", 300);
        }

        private async void bt_GuessTheNumber_Click(object sender, EventArgs e)
        {
            PririrexAutomation? bot = PririrexAutomation.GetInstance();

            await bot.Login("demo.user@mail.example", "<PASSWORD>");
            await bot.DemoURL("https://core.pririrex.example/Game/DaVinciCode", 300);
        }

        private async void bt_ScratchOffTicket_Click(object sender, EventArgs e)
        {
            PririrexAutomation? bot = PririrexAutomation.GetInstance();

            await bot.Login("demo.user@mail.example", "<PASSWORD>");
            await bot.DemoURL("https://core.pririrex.example/Game/ScratchOff", 300);
        }

        //SwaggerAPI
        private async void bt_swaggerApi_Click(object sender, EventArgs e)
        {
            PririrexAutomation bot = PririrexAutomation.GetInstance();
            await bot.SwaggerAPI();
            bot.Close();
        }

        private async void bt_FXrate_Click(object sender, EventArgs e)
        {
            PririrexAutomation bot = PririrexAutomation.GetInstance();
            // The combo texts are passed exactly as they appear. If nothing is selected or typed,
            // empty strings go to ExchangeRateSearch.
            string cashclass = cb_cashClass.Text;
            string eventclass = cb_eventClass.Text;
            string result = await bot.ExchangeRateSearch(cashclass, eventclass);
            ShowResultMessage(result, $"查詢匯率結果{cashclass}{eventclass}");
            bot.Close();
        }


        private async void bt_OCR_Click(object sender, EventArgs e)
        {
            PririrexAutomation bot = PririrexAutomation.GetInstance();
            using Image photo = await bot.GetImageAsync();
            // The rectangle (0, 0, 500, 500) goes to CropImage before preprocessing.
            using Bitmap cropped = bot.CropImage(photo, new Rectangle(0, 0, 500, 500));

            //使用OCR
            Bitmap preprocessed = PreprocessImage(cropped);
            string result = RunOCRFromBitmap(preprocessed);
            ShowResultMessage(result, "辨識文字");
            pictureBox1.Image?.Dispose();
            pictureBox1.Image = preprocessed;
            pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            // The folder named in this label is the same one RunOCRFromBitmap writes to.
            lb_OCR.Text = @"處理截圖圖片存放至C:\img";

            bot.Close();
        }

        /// <summary>
        /// Reads each pixel with GetPixel, converts it to luma and sets it pure white or black. For
        /// example, (200,100,50) gives 59.8+58.7+5.7=124.2, which truncates to 124, so the pixel
        /// becomes black. A gray value of exactly 128 is also black because the test is strict.
        /// </summary>
        public static Bitmap PreprocessImage(Bitmap original)
        {
            int width = original.Width;
            int height = original.Height;

            Bitmap result = new Bitmap(width, height);

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color pixel = original.GetPixel(x, y);

                    // 灰階化
                    int gray = (int)((pixel.R * 0.299) + (pixel.G * 0.587) + (pixel.B * 0.114));

                    // 二值化（這個閥值可調整）
                    int threshold = 128;
                    Color newColor = gray > threshold ? Color.White : Color.Black;

                    result.SetPixel(x, y, newColor);
                }
            }

            return result;
        }

        //使用Tesseract
        public string RunOCRFromBitmap(Bitmap bitmap)
        {
            // The tessdata folder must sit next to the executable. This check runs outside the try
            // block, so a missing folder reaches the caller as an exception.
            string tessdataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tessdata");

            if (!Directory.Exists(tessdataPath))
                throw new DirectoryNotFoundException("找不到 tessdata 目錄：" + tessdataPath);

            try
            {
                using var engine = new TesseractEngine(tessdataPath, "chi_tra", EngineMode.Default);

                //框出文字範圍
                engine.DefaultPageSegMode = PageSegMode.SparseText;

                // 設置保存路徑
                string outputDirectory = @"C:\img";
                Directory.CreateDirectory(outputDirectory); // 確保資料夾存在

                // File names only go down to the second, so two runs within the same second
                // overwrite the same PNG.
                string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                string filePath = Path.Combine(outputDirectory, $"{timestamp}.png");

                // 保存圖像到指定路徑
                bitmap.Save(filePath, System.Drawing.Imaging.ImageFormat.Png);

                // Tesseract reads the saved file rather than the in-memory Bitmap, so the saved
                // PNG is exactly what gets recognised.
                using var img = Pix.LoadFromFile(filePath);

                if (img.Width == 0 || img.Height == 0)
                {
                    ShowResultMessage("載入的 Pix 圖像為空，可能是圖片格式或內容有問題", "截圖異常");
                    return string.Empty;
                }

                using var page = engine.Process(img);
                float confidence = page.GetMeanConfidence();

                // The mean confidence gets its own dialog before the text is returned. The caller
                // then shows the text in a second dialog.
                ShowResultMessage($"辨識信心度：{confidence}");

                return page.GetText();
            }
            catch (TesseractException ex)
            {
                ShowResultMessage("Tesseract 初始化失敗：" + ex.Message, "RunOCRFromBitmap_catch");
                return string.Empty;
            }
        }
    }
}
