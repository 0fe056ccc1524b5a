/*
 * Starts the application once for all test classes in the "server" collection and gives tests two
 * ways to reach it: SQL straight against its SQLite file, and HTTP through Browser. The Server
 * constructor walks up from the test binary's folder to the folder that holds start.sh. It runs
 * that script under bash on fixed ports, waits for a URL on its output, then polls Default.aspx
 * until a request succeeds. Browser keeps cookies and imitates WebForms postbacks: Post rebuilds
 * the form from the last HTML it received, and Fire and Answer add the event fields. Test
 * parallelization is switched off for the assembly, so tests share the one server and database one
 * at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BankAccount.Tests
{
    /// <summary>
    /// xUnit creates one Server for all classes marked [Collection("server")] and disposes it after
    /// the last of them.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<Server>
    {
    }

    /// <summary>The program started as the README starts it, on its own ports, and its database.</summary>
    public class Server : IDisposable
    {
        public const string Url = "http://127.0.0.1:18080/";
        private static readonly Random s_Random = new Random();
        private readonly Process m_Process;
        private readonly string m_Database;

        public Server()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "start.sh")))
            {
                // BaseDirectory ends with a slash, and GetDirectoryName("/a/b/") would return
                // "/a/b". Trimming the slash first makes each step go up one folder.
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            m_Database = Path.Combine(root, "src/App_Data/welririx.db");
            ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(root, "start.sh")) { UseShellExecute = false, RedirectStandardOutput = true };
            // PORT must match the port in Url.
            start.EnvironmentVariables["PORT"] = "18080";
            start.EnvironmentVariables["FCGI_PORT"] = "19000";
            m_Process = Process.Start(start);
            while (!m_Process.StandardOutput.ReadLine().StartsWith("http://"))
            {
            }
            // The exception filter swallows failures only until the three-minute deadline; after
            // that the exception escapes and the fixture fails. A non-success status also throws,
            // from the assert in Show, and is retried the same way.
            for (DateTime end = DateTime.Now.AddMinutes(3); ; Thread.Sleep(1000))
            {
                try
                {
                    new Browser().Get("Default.aspx");
                    break;
                }
                catch (Exception) when (DateTime.Now < end)
                {
                }
            }
        }

        public void Dispose()
        {
            // Sends kill's default signal to the started bash process and waits only for the kill
            // command to finish.
            Process.Start("kill", m_Process.Id.ToString()).WaitForExit();
        }

        /// <summary>A key of nine digits or more that no other test uses.</summary>
        public int NewKey()
        {
            // The range is 100000000 to int.MaxValue - 1, so keys have nine or ten digits.
            return s_Random.Next(100000000, int.MaxValue);
        }

        /// <summary>Runs the SQL with the values as @p0, @p1, ...; gives the first column of the first row.</summary>
        public object Sql(string p_Sql, params object[] p_Values)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + m_Database))
            using (SqliteCommand command = new SqliteCommand(p_Sql, connection))
            {
                connection.Open();
                for (int i = 0; i < p_Values.Length; ++i)
                {
                    command.Parameters.AddWithValue("@p" + i, p_Values[i]);
                }
                // Gives the first column of the first row, or null when the statement returns no
                // rows, as an INSERT does.
                return command.ExecuteScalar();
            }
        }
    }

    /// <summary>Posts the page's form back as a browser does: hidden fields, texts, chosen options.</summary>
    public class Browser
    {
        /// <summary>
        /// The cookie container carries the session cookie from one request to the next, so
        /// server-side state survives between posts.
        /// </summary>
        private readonly HttpClient m_Client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        public string Page { get; private set; }
        public string Html { get; private set; }

        public void Get(string p_Path)
        {
            Show(m_Client.GetAsync(Server.Url + p_Path).Result);
        }

        public void Post(params string[] p_NameValues)
        {
            // Both event fields start empty, so a plain button post still sends them.
            Dictionary<string, string> form = new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__EVENTARGUMENT", "" } };
            foreach (Match input in Regex.Matches(Html, "<input([^>]*)>"))
            {
                string name = Attribute(input.Value, "name"), type = Attribute(input.Value, "type");
                // A missing type counts as text. Submit, radio and checkbox inputs go only when
                // their tag contains "checked", and disabled inputs never go, so the only button
                // posted is one named in p_NameValues.
                if (name != null && !input.Value.Contains("disabled") && (!"submit radio checkbox".Contains(type ?? "text") || input.Value.Contains("checked")))
                {
                    form[name] = Attribute(input.Value, "value") ?? "";
                }
            }
            foreach (Match select in Regex.Matches(Html, "<select name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                Match option = Regex.Match(select.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                // Takes the option written as selected="selected" before value, otherwise the
                // first option's value, as a browser would.
                form[select.Groups[1].Value] = option.Success ? option.Groups[1].Value : Regex.Match(select.Groups[2].Value, "value=\"([^\"]*)\"").Groups[1].Value;
            }
            for (int i = 0; i < p_NameValues.Length; i += 2)
            {
                // p_NameValues alternates name and value. Each pair overrides what was scraped,
                // and later pairs override earlier ones.
                form[p_NameValues[i]] = p_NameValues[i + 1];
            }
            // Posts back to Page, the path of the last response.
            Show(m_Client.PostAsync(Server.Url + Page, new FormUrlEncodedContent(form)).Result);
        }

        /// <summary>Runs the rule of the control, as its change or click does.</summary>
        public void Fire(string p_Target, params string[] p_NameValues)
        {
            // The target pairs come last, so they override anything the caller passed. For
            // navAddBankAccount the argument is "Save"; for other targets it is empty.
            Post(p_NameValues.Concat(new[] { "__EVENTTARGET", p_Target, "__EVENTARGUMENT", p_Target == "navAddBankAccount" ? "Save" : "" }).ToArray());
        }

        public void Answer(string p_Button)
        {
            // The clicked button's text, such as "Yes" or "OK", goes as the event argument.
            Post("__EVENTTARGET", "Welririx.MessageBox", "__EVENTARGUMENT", p_Button);
        }

        /// <summary>The input tag of the banking field.</summary>
        public string Field(string p_Id)
        {
            // Gives an empty string when no such input exists, which is why tests use
            // Assert.NotEmpty to check that a field is shown.
            return Regex.Match(Html, "<input[^>]*name=\"BankingFieldsSwap\\$" + p_Id + "\"[^>]*>").Value;
        }

        public string Message
        {
            // Value is the whole match, markup included, so callers check it with Contains.
            get { return WebUtility.HtmlDecode(Regex.Match(Html, "<div id=\"MessageBox\">(.*?) <a|id=\"lblMessage\">(.*?)</span>").Value); }
        }

        private static string Attribute(string p_Tag, string p_Name)
        {
            // The leading space keeps "name" from matching the tail of a longer attribute name.
            Match match = Regex.Match(p_Tag, " " + p_Name + "=\"([^\"]*)\"");
            return match.Success ? WebUtility.HtmlDecode(match.Groups[1].Value) : null;
        }

        private void Show(HttpResponseMessage p_Response)
        {
            // The body is read first so that a failing status shows the page HTML as the assert
            // message.
            Html = p_Response.Content.ReadAsStringAsync().Result;
            // HttpClient follows redirects, so this is the final page's path: "/Default.aspx"
            // becomes "Default.aspx".
            Page = p_Response.RequestMessage.RequestUri.AbsolutePath.TrimStart('/');
            Assert.True(p_Response.IsSuccessStatusCode, Html);
        }
    }
}
