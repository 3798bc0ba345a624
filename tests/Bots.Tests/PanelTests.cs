/*
 * Drives the bot class PririrexAutomation and Form1 against web pages: login and a game page, the
 * spinner and exchange-rate lookups, the Swagger page authorization and a class check on a page.
 * Every test that takes the shared instance from GetInstance closes it in finally, and tests run
 * one at a time, so only one browser is open at once. The private driver field is read by
 * reflection so the tests can inspect the live page after each bot call.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Threading.Tasks;
using OpenQA.Selenium;
using Xunit;

// The panel's tests share one browser (PririrexAutomation.GetInstance) and the message boxes of Application.OpenForms.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bots.Tests
{
    // Needs a display, stubs/bin first on PATH and the stand-in sites running: test.sh sets these up.
    public class PanelTests
    {
        /// <summary>
        /// GetField returns null if the private field is renamed, so the call fails with a
        /// NullReferenceException rather than a clear message.
        /// </summary>
        static IWebDriver Driver(PririrexAutomation bot)
        {
            return (IWebDriver)typeof(PririrexAutomation).GetField("driver", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bot);
        }

        [Fact]
        public async Task LoginThenDemoUrlShowsTheSignedInGamePage()
        {
            // GetInstance hands out the one shared bot; this is why parallel runs are disabled.
            var bot = PririrexAutomation.GetInstance();
            try
            {
                await bot.Login("demo.user@mail.example", "<PASSWORD>");
                await bot.DemoURL("https://core.pririrex.example/Game/DaVinciCode", 1);
                // The URL must be the requested one after the call, not a login redirect, and the
                // page must show the logged-in account.
                Assert.Equal("https://core.pririrex.example/Game/DaVinciCode", Driver(bot).Url);
                Assert.Equal("終極密碼", Driver(bot).FindElement(By.Id("game")).Text);
                Assert.Equal("demo.user@mail.example", Driver(bot).FindElement(By.Id("account")).Text);
            }
            finally
            {
                bot.Close();
            }
        }

        [Fact]
        public async Task SpinnerAndExchangeRates()
        {
            // The settings path climbs five directories up from the test's base directory, so it
            // depends on how deep the build output sits.
            var settings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/PririrexSites/appsettings.json");
            // The file is read and parsed here, but the name list is a lazy Select that is only
            // enumerated inside Assert.Contains.
            var names = JsonDocument.Parse(File.ReadAllText(settings)).RootElement.GetProperty("SpinnerNames").EnumerateArray().Select(n => n.GetString());
            var bot = PririrexAutomation.GetInstance();
            try
            {
                // The spinner result is only checked to be one of the configured names, since any
                // of them can come up.
                Assert.Contains(await bot.RunSpinnerText("https://core.pririrex.example/Game/Spinner"), names);
                Assert.Equal("32.435", await bot.ExchangeRateSearch("美金", "本行現金賣出"));
                Assert.Equal("0.2079", await bot.ExchangeRateSearch("日圓", "本行即期買入"));
                // An empty currency and column make the lookup return a message with this prefix
                // instead of throwing.
                Assert.StartsWith("找不到指定的元素：", await bot.ExchangeRateSearch("", ""));
            }
            finally
            {
                bot.Close();
            }
        }

        [Fact]
        public void SwaggerApiAuthorizesTheSwaggerPageWithTheTokenFromAuthLogin()
        {
            var bot = PririrexAutomation.GetInstance();
            try
            {
                // SwaggerAPI returns at its 5-minute display, after its last click; the browser is closed before that ends.
                var shown = bot.SwaggerAPI();
                // The exception text is passed as the failure message, so a faulted task shows its
                // cause.
                Assert.False(shown.IsFaulted, shown.Exception?.ToString());
                var page = (IJavaScriptExecutor)Driver(bot);
                // The token is read from the Swagger UI's own authorization state, which is only
                // filled if the bot completed the authorize dialog.
                var token = (string)page.ExecuteScript("var a = ui.authSelectors.authorized().toJS(); return a.Bearer ? a.Bearer.value : null;");
                Assert.NotNull(token);
                // With ExecuteAsyncScript, Selenium appends the completion callback after the
                // given arguments, so the token is arguments[0] and the callback is arguments[1].
                var profile = (string)page.ExecuteAsyncScript("var done = arguments[1]; fetch('/Member/Profile', { headers: { Authorization: 'Bearer ' + arguments[0] } }).then(r => r.text()).then(done);", token);
                Assert.Equal("{\"email\":\"service@pririrex.example\"}", profile);
            }
            finally
            {
                bot.Close();
            }
        }

        [Fact]
        public async Task CheckClassWithHapWaitsForTheMemberPage()
        {
            // The form is built without its constructor, so CheckClassWithSelenium must not rely
            // on any field set there.
            var form = (Form1)FormatterServices.GetUninitializedObject(typeof(Form1));
            Assert.True(await form.CheckClassWithSelenium("https://www.pririrex.example/admin/login2", "member-panel"));
            // A class that never appears must give false rather than an exception.
            Assert.False(await form.CheckClassWithSelenium("https://www.pririrex.example/admin/login2", "no-such-class"));
        }
    }
}
