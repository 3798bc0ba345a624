/*
 * Drives a Chrome browser through Selenium to run scripted web tasks: signing in to an admin page,
 * spinning a page's wheel and reading the result, holding a page open for a demo, walking an API
 * docs page to get and apply a bearer token, reading a currency rate from a rate table, and
 * capturing and cropping a screenshot. Constructing an instance, directly or through GetInstance,
 * starts the browser. Every other method then reuses that one driver field, so each call starts
 * from the page and session the previous call left. Dispose or Close quits the browser.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;

// Class Driver to use Selenium 
namespace Bots
{
    /// <summary>
    /// Each instance owns one browser, started in the constructor and released by Dispose.
    /// </summary>
    internal class PririrexAutomation : IDisposable
    {
        // create instance
        static PririrexAutomation? _instance;
        /// <summary>
        /// Set by the constructor and cleared by Dispose; the page methods use it without a null
        /// check, so they need an undisposed instance.
        /// </summary>
        ChromeDriver? driver;

        public PririrexAutomation()
        {
            ChromeOptions options = new ChromeOptions();
            // Chrome starts with default options as soon as the object is built.
            driver = new ChromeDriver(options);
        }
        public void Dispose()
        {
            driver?.Quit();
            // Clearing the field makes a second Dispose pass through the null-conditional without
            // quitting again.
            driver = null;
        }
        // 新版本會移除舊版本的實例
        public static PririrexAutomation GetInstance()
        {
            if (_instance != null)
            {
                // Calling GetInstance twice closes the first browser, and any caller still holding
                // the first object is left with a null driver.
                _instance.Dispose();
            }
            _instance = new PririrexAutomation();
            return _instance;
        }

        // Login Web
        public async Task Login(string email, string pswd)
        {

            // The login cookies stay in this driver's session, so later calls on the same instance
            // run as the signed-in user.
            driver.Navigate().GoToUrl("https://core.pririrex.example/Admin/Login");
            // The one-second pauses give the login page time to render before the fields are
            // filled and submitted, and the sign-in time to finish before the next page is opened.
            await Task.Delay(1000);
            driver.FindElement(By.Id("Email")).SendKeys(email);
            driver.FindElement(By.Id("UserPassword")).SendKeys(pswd);
            await Task.Delay(1000);
            driver.FindElement(By.Id("submitButton")).Click();
            await Task.Delay(1000);
        }
        // Close webdriver
        public void Close()
        {
            driver.Quit();
        }
        public async Task<string> RunSpinnerText(string url)
        {
            try
            {
                driver.Navigate().GoToUrl(url);
                driver.FindElement(By.Id("spinButton")).Click();
                // A fixed five-second pause, not a wait on the element, lets the spin finish; if
                // the spin runs longer, the text shown at that moment is returned.
                await Task.Delay(5000);
                return driver.FindElement(By.Id("selectedName")).Text;
            }
            catch (WebDriverTimeoutException)
            {
                // Failures come back as message text rather than an exception, so callers always
                // receive a string.
                return "等待選中項目超時（未選到或未更新文字）";
            }
            catch (NoSuchElementException)
            {
                return "找不到 spinButton 或 selectedName 元素";
            }
        }
        public async Task DemoURL(string url, int sec=300)
        {
            // A WebDriverException from the navigation or during the hold is swallowed and the
            // method simply returns.
            try
            {
                driver.Navigate().GoToUrl(url);
                // The default of 300 becomes 300000 ms; sec must stay at or below 2147483 for the
                // product to fit in an int.
                await Task.Delay(sec * 1000);
            }
            catch (WebDriverException)
            {
            }
        }
        // swagger 驗證
        public async Task SwaggerAPI()
        {
            driver.Navigate().GoToUrl("https://api.pririrex.example/swagger/index.html");

            // 等待頁面載入與定位 Login API block
            WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(20));
            // Until polls until the lambda gives a non-null element or 20 seconds pass, then
            // throws WebDriverTimeoutException; the same wait object is reused for every step
            // below.
            var loginButton = wait.Until(d =>
                d.FindElement(By.XPath("//button[contains(., '/Auth/Login')]"))
            );

            loginButton.Click();

            // 等待 Try it out 區塊展開
            var apiBlock = wait.Until(driver =>
                driver.FindElement(By.Id("operations-Auth-post_Auth_Login"))
            );

            // 點擊 Try it out 按鈕
            var tryItOutBtn = wait.Until(driver =>
                apiBlock.FindElement(By.CssSelector("button.try-out__btn"))
            );
            // Scrolling brings the button into the viewport, and the next wait holds until it is
            // visible and enabled, so the click lands on a usable button.
            driver.ExecuteScript("arguments[0].scrollIntoView(true);", tryItOutBtn);
            wait.Until(driver => tryItOutBtn.Displayed && tryItOutBtn.Enabled);
            tryItOutBtn.Click();

            // 等待並輸入帳號
            var usernameInput = wait.Until(d =>
            {
                // Returning null on a failed lookup tells the wait to keep polling instead of
                // stopping.
                try
                {
                    return apiBlock.FindElement(By.XPath(".//tr[@data-param-name='UserName']//input"));
                }
                catch { return null; }
            });
            usernameInput.SendKeys("service@pririrex.example");

            // 等待並輸入密碼
            var passwordInput = wait.Until(d =>
            {
                try
                {
                    return apiBlock.FindElement(By.XPath(".//tr[@data-param-name='password']//input"));
                }
                catch { return null; }
            });
            passwordInput.SendKeys("YOUR_PASSWORD");

            // 點擊 Execute 按鈕（只在 Login block 中）
            var executeButton = apiBlock.FindElement(
                By.CssSelector("div.execute-wrapper button.execute")
            );
            // Execute is found without waiting because Try it out has already rendered the form
            // that holds it.
            executeButton.Click();
            // 等待回應結果中出現 token
            var tokenElement = wait.Until(d =>
            {
                try
                {
                    // 限定只從目前 Login 區塊內部找 token
                    return apiBlock.FindElement(By.CssSelector("div.highlight-code pre code"));
                }
                catch
                {
                    return null;
                }
            });
            // The text must be JSON with a string "token" property; Parse throws on other text and
            // GetProperty throws when the key is missing.
            string responseBody = tokenElement.Text;
            var json = JsonDocument.Parse(responseBody);

            string token = json.RootElement.GetProperty("token").GetString();
            // The reload discards every element found so far, so each later step looks up fresh
            // elements.
            driver.Navigate().Refresh();

            // 2. 等待頁面重新載入並出現 Authorize 區域
            var authorizeBtn = wait.Until(d =>
            {
                try
                {
                    return driver.FindElement(By.CssSelector("button.authorize"));
                }
                catch
                {
                    return null;
                }
            });

            // 3. 點擊「Authorize」按鈕開啟輸入視窗
            authorizeBtn.Click();

            // 4. 輸入 token 到 API 授權框中
            var tokenInput = wait.Until(d =>
            {
                try
                {
                    return driver.FindElement(By.CssSelector("input[aria-label='auth-bearer-value']"));
                }
                catch
                {
                    return null;
                }
            });

            tokenInput.Clear();
            // Clearing first makes the token replace any value already in the field instead of
            // being appended to it.
            tokenInput.SendKeys(token);
            // 5. 找到「Authorize」確認按鈕

            var authorizeConfirmBtn = driver.FindElement(By.CssSelector("button.modal-btn.auth.authorize.button"));
            authorizeConfirmBtn.Click();
            // 等待 modal 出現並完成初始化
            var authorizeWindowClose = wait.Until(d =>
            {
                try
                {
                    return d.FindElement(By.CssSelector(".btn.modal-btn.auth.btn-done.button"));
                }
                catch
                {
                    return null;
                }
            });
            // The close button is waited for rather than looked up directly, because it may not
            // exist yet right after the confirm click.
            authorizeWindowClose.Click();
            // The caller stays blocked for the whole demo period after authorization.
            await Task.Delay(300000); // 展示 5 分鐘
        }
        // exchangeRate
        public async Task<string> ExchangeRateSearch(string cashClass, string eventClass)
        {
            try
            {
                driver.Navigate().GoToUrl("https://rate.bot.com.tw/xrt?Lang=zh-TW");

                // 找到指定幣別的那一行
                IWebElement currencyRow = driver.FindElement(By.XPath("//tr[td//text()[contains(., " + XPathLiteral(cashClass) + ")]]"));

                // 在那一行中找指定匯率欄位
                IWebElement rateCell = currencyRow.FindElement(By.XPath(".//td[@data-table=" + XPathLiteral(eventClass) + "]"));
                // The row is the first tr with any text node containing cashClass, and the cell is
                // the td in it whose data-table equals eventClass exactly; both values go through
                // XPathLiteral so quotes cannot break the expression.
                return rateCell.Text;
            }
            catch (NoSuchElementException ex)
            {
                // NoSuchElementException derives from WebDriverException, so it has to be caught
                // first to get its own message; every error is printed and also returned as text,
                // so callers can tell it from a rate only by its content.
                Console.WriteLine("找不到指定的元素：" + ex.Message);
                return "找不到指定的元素：" + ex.Message;

            }
            catch (WebDriverException ex)
            {
                Console.WriteLine("WebDriver 錯誤：" + ex.Message);
                return "WebDriver 錯誤：" + ex.Message;
            }
            catch (Exception ex)
            {
                Console.WriteLine("發生錯誤：" + ex.Message);
                return "發生錯誤：" + ex.Message;
            }
        }
        // 將文字轉為安全的 XPath 字串常值
        private static string XPathLiteral(string value)
        {
            // Null becomes the empty literal ''; a value without single quotes, such as abc, gives
            // 'abc'.
            value ??= string.Empty;
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            // A value with a single quote but no double quote, such as it's, gives "it's".
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            // With both quote kinds, each ' is split out between single-quoted pieces: a'b"c gives
            // concat('a', "'", 'b"c').
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }
        // 取得目前網頁截圖並轉換為 Image 物件
        public async Task<System.Drawing.Image> GetImageAsync()
        {
            // Nothing is awaited, so the method runs synchronously; a WebDriverException yields
            // null instead of an image, so callers need a null check.
            try
            {
                // 開啟網頁並捕捉截圖
                driver.Navigate().GoToUrl("https://www.pririrex.example/admin/login2");
                Screenshot screenshot = driver.GetScreenshot();

                // 轉換為 Bitmap 並返回
                // The image reads from its stream for as long as it lives, so the stream is left open.
                MemoryStream ms = new MemoryStream(screenshot.AsByteArray);
                return System.Drawing.Image.FromStream(ms);
            }
            catch (WebDriverException)
            {
                return null;
            }
        }
        public System.Drawing.Bitmap CropImage(System.Drawing.Image source, System.Drawing.Rectangle cropArea)
        {
            using System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(source);
            // The source is first copied into bmp, and the clone is a new bitmap that the caller
            // owns; cropArea must lie within the image bounds or Clone throws, and bmp is disposed
            // on return.
            return bmp.Clone(cropArea, bmp.PixelFormat);
        }
    }
}
