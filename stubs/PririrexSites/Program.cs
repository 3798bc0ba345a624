// Stand-in for the four web sites that the control panel drives and that cannot be reached here:
// core.pririrex.example, www.pririrex.example, api.pririrex.example and rate.bot.com.tw. Each page holds
// just the elements that PririrexAutomation and Form1 look up. HTTPS on 127.0.0.1:443 with a
// self-signed certificate made at start; the site is chosen by the Host header. The accounts and the
// spinner's names are in appsettings.json, the exchange rates in rates.csv.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.OpenApi;

const string Core = "core.pririrex.example", Www = "www.pririrex.example", Api = "api.pririrex.example", Rate = "rate.bot.com.tw";

var builder = WebApplication.CreateBuilder(args);
var accounts = builder.Configuration.GetSection("Accounts").GetChildren().ToDictionary(a => a["Email"]!, a => a["Password"]!);
var names = builder.Configuration.GetSection("SpinnerNames").Get<string[]>()!;
var sessions = new ConcurrentDictionary<string, string>();
var tokens = new ConcurrentDictionary<string, string>();

using var rsa = RSA.Create(2048);
var request = new CertificateRequest("CN=pririrex stand-in", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
var san = new SubjectAlternativeNameBuilder();
foreach (var host in new[] { Core, Www, Api, Rate })
    san.AddDnsName(host);
request.CertificateExtensions.Add(san.Build());
var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 443, l => l.UseHttps(certificate)));

builder.Services.AddEndpointsApiExplorer();
builder.Services.AddSwaggerGen(c =>
{
    c.AddSecurityDefinition("Bearer", new OpenApiSecurityScheme { Type = SecuritySchemeType.Http, Scheme = "bearer", Description = "The token from /Auth/Login" });
    c.AddSecurityRequirement(doc => new OpenApiSecurityRequirement { [new OpenApiSecuritySchemeReference("Bearer", doc)] = new List<string>() });
});
var app = builder.Build();
app.UseSwagger();
app.UseSwaggerUI();

static IResult Page(string title, string body) => Results.Content(
    $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{title}</title></head><body>{body}</body></html>", "text/html; charset=utf-8");
static string Encode(string? text) => WebUtility.HtmlEncode(text ?? "");
bool Listed(string? email, string? password) => email != null && accounts.TryGetValue(email, out var p) && p == password;

// core: sign-in, the spinner and the four games
var core = app.MapGroup("").RequireHost(Core).ExcludeFromDescription();
string LoginForm(string error) => "<h1>登入</h1><form method=\"post\" action=\"/Admin/Login\">" +
    "<input id=\"Email\" name=\"Email\" type=\"email\"><input id=\"UserPassword\" name=\"UserPassword\" type=\"password\">" +
    $"<button id=\"submitButton\" type=\"submit\">登入</button></form><p class=\"error\">{Encode(error)}</p>";
core.MapGet("/Admin/Login", () => Page("登入", LoginForm("")));
core.MapPost("/Admin/Login", async (HttpContext context) =>
{
    var form = await context.Request.ReadFormAsync();
    string email = form["Email"].ToString();
    if (!Listed(email, form["UserPassword"]))
        return Page("登入", LoginForm("帳號或密碼錯誤"));
    var session = Guid.NewGuid().ToString("N");
    sessions[session] = email;
    context.Response.Cookies.Append("session", session, new CookieOptions { Secure = true, HttpOnly = true });
    return Page("已登入", $"<p id=\"account\">已登入：{Encode(email)}</p>");
});
core.MapGet("/Game/Spinner", () => Page("轉盤遊戲",
    "<h1>轉盤遊戲</h1><ul>" + string.Concat(names.Select(n => $"<li>{Encode(n)}</li>")) + "</ul>" +
    "<button id=\"spinButton\" onclick=\"spin()\">轉動</button><p id=\"selectedName\"></p><script>" +
    "const names = [" + string.Join(",", names.Select(n => "\"" + n.Replace("\"", "") + "\"")) + "];" +
    "function spin() { document.getElementById('selectedName').textContent = '轉動中…';" +
    " setTimeout(() => { document.getElementById('selectedName').textContent = names[Math.floor(Math.random() * names.length)]; }, 2000); }" +
    "</script>"));
var games = new Dictionary<string, string> { ["Vocabulary"] = "單字練習", ["ABB"] = "1A2B", ["DaVinciCode"] = "終極密碼", ["ScratchOff"] = "刮刮樂" };
core.MapGet("/Game/{game}", (string game, HttpContext context) =>
{
    if (!games.TryGetValue(game, out var title))
        return Results.NotFound();
    if (!sessions.TryGetValue(context.Request.Cookies["session"] ?? "", out var email))
        return Results.Redirect("/Admin/Login");
    return Page(title, $"<h1 id=\"game\">{title}</h1><p id=\"account\">{Encode(email)}</p>");
});

// www: the member sign-in with a large Chinese heading
var www = app.MapGroup("").RequireHost(Www).ExcludeFromDescription();
string Login2Form(string error) => "<h1 style=\"font-size:72px\">會員登入</h1><form method=\"post\" action=\"/admin/login2\">" +
    "<input class=\"el-input__inner\" name=\"email\" type=\"email\"><input class=\"el-input__inner\" name=\"password\" type=\"password\">" +
    $"<button type=\"submit\">登入</button></form><p class=\"error\">{Encode(error)}</p>";
www.MapGet("/admin/login2", () => Page("會員登入", Login2Form("")));
www.MapPost("/admin/login2", async (HttpContext context) =>
{
    var form = await context.Request.ReadFormAsync();
    string email = form["email"].ToString();
    return Listed(email, form["password"])
        ? Page("會員中心", $"<div class=\"member-panel\"><h1 class=\"member-title\">會員中心</h1><p class=\"member-email\">{Encode(email)}</p></div>")
        : Page("會員登入", Login2Form("帳號或密碼錯誤"));
});

// api: a token from /Auth/Login, and one endpoint that needs it
app.MapPost("/Auth/Login", (string UserName, string password) =>
{
    if (!Listed(UserName, password))
        return Results.Unauthorized();
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
    tokens[token] = UserName;
    return Results.Json(new { token });
}).RequireHost(Api).WithTags("Auth");
app.MapGet("/Member/Profile", (HttpContext context) =>
{
    var header = context.Request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ") && tokens.TryGetValue(header.Substring(7), out var email)
        ? Results.Json(new { email })
        : Results.Unauthorized();
}).RequireHost(Api).WithTags("Member");

// rate: the exchange rate table from rates.csv
app.MapGet("/xrt", () =>
{
    var lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "rates.csv"));
    var kinds = lines[0].Split(',').Skip(1).ToArray();
    var rows = lines.Skip(1).Select(l => l.Split(',')).Select(cells =>
        $"<tr><td class=\"currency\"><div>{Encode(cells[0])}</div></td>" +
        string.Concat(kinds.Select((kind, i) => $"<td data-table=\"{kind}\">{Encode(cells[i + 1])}</td>")) + "</tr>");
    return Page("牌告匯率", "<table><thead><tr>" + string.Concat(lines[0].Split(',').Select(h => $"<th>{h}</th>")) + "</tr></thead><tbody>" +
        string.Concat(rows) + "</tbody></table>");
}).RequireHost(Rate).ExcludeFromDescription();

app.Run();
