/*
 * Runs end-to-end HTTP tests against the real site process. Site deletes the SQLite role store,
 * runs the repository's start script on port 8090 and polls until the site answers. SiteTests gets
 * that one Site through xUnit's class fixture and shares its HttpClient. The tests check the
 * redirects, the roles stored on first start, the edit form's fields and the responses to
 * multipart posts of that form. They use three helpers: AssertRedirect, Save and Options.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Mono.Data.Sqlite;
using Xunit;

namespace Zendador.FlashCards.Website.Tests
{
    /// <summary>
    /// Starts the site with the README's start command on an empty role store, and stops it by its
    /// process id.
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// BaseDirectory is the test output folder, and the path goes four levels up from it to the
        /// folder that holds the start script and src.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));

        /// <summary>
        /// This file is deleted before each start, so the site begins with no roles;
        /// FirstStartStoresTheDefaultRoles reads its Roles table directly.
        /// </summary>
        public static readonly string Store = Path.Combine(Root, "src/App_Data/aspnetdb.sqlite");

        /// <summary>
        /// Redirects are not followed, so tests see the 302 response and its Location header rather
        /// than the page it points to.
        /// </summary>
        public readonly HttpClient Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false })
        {
            BaseAddress = new Uri("http://127.0.0.1:8090")
        };

        private readonly Process start;

        public Site()
        {
            // A missing file is no error for File.Delete, so a first run with no store still
            // starts.
            File.Delete(Store);
            // EnvironmentVariables only reach the child process when UseShellExecute is false;
            // PORT must match the client's BaseAddress port.
            var info = new ProcessStartInfo(Path.Combine(Root, "start")) { UseShellExecute = false };
            info.EnvironmentVariables["PORT"] = "8090";
            start = Process.Start(info);
            // The loop tries up to 120 times, 500 ms apart, which is about a minute, and the sleep
            // runs only after a try that failed. A refused connection surfaces from .Result as an
            // AggregateException and is retried, and a 502 also counts as not ready. Any other
            // status ends the wait.
            for (var tries = 0; tries < 120; tries++, Thread.Sleep(500))
            {
                try
                {
                    if (Client.GetAsync("/").Result.StatusCode != HttpStatusCode.BadGateway) return;
                }
                catch (AggregateException)
                {
                }
            }
            // A constructor that throws leaves xUnit no fixture object to dispose, so the process
            // is stopped here before throwing.
            Dispose();
            throw new TimeoutException("The site did not start.");
        }

        public void Dispose()
        {
            // This sends kill's default TERM signal to the start process, waits for the kill
            // command to finish, and then waits for start itself to exit.
            Process.Start("kill", start.Id.ToString()).WaitForExit();
            start.WaitForExit();
        }
    }

    /// <summary>
    /// xUnit creates one Site for all tests in this class and disposes it after the last one.
    /// </summary>
    public class SiteTests : IClassFixture<Site>
    {
        private readonly HttpClient client;

        public SiteTests(Site site)
        {
            client = site.Client;
        }

        [Fact]
        public async Task RootRedirectsToQuestions()
        {
            AssertRedirect(await client.GetAsync("/"), "/Questions");
        }

        [Fact]
        public async Task QuestionsRedirectsToEditOfQuestionOne()
        {
            AssertRedirect(await client.GetAsync("/Questions"), "/Questions/Edit?id=1");
        }

        [Fact]
        public void FirstStartStoresTheDefaultRoles()
        {
            var roles = new List<string>();
            using (var connection = new SqliteConnection("Data Source=" + Site.Store))
            {
                connection.Open();
                using (var reader = new SqliteCommand("SELECT Name FROM Roles", connection).ExecuteReader())
                {
                    while (reader.Read()) roles.Add(reader.GetString(0));
                }
            }
            // Row order is not relied on: the names are sorted before being compared.
            Assert.Equal(new[] { "Administrator", "Author", "Tester" }, roles.OrderBy(role => role));
        }

        [Fact]
        public async Task EditShowsTheQuestion()
        {
            var html = await client.GetStringAsync("/Questions/Edit?id=1");
            Assert.Contains("name=\"QuestionText\" type=\"text\" value=\"asdf\"", html);
            Assert.Contains("name=\"SortOrder\" type=\"text\" value=\"2\"", html);
            // Options marks the selected option with a star, so here xyz is the selected Group.
            Assert.Equal("one *xyz two three", Options(html, "Group"));
            Assert.Equal("one two *qwerty three", Options(html, "Type"));
            Assert.Contains("type=\"file\" id=\"questionImage\" name=\"questionImage\"", html);
        }

        [Fact]
        public async Task EditWithoutIdShowsTheErrorPage()
        {
            var response = await client.GetAsync("/Questions/Edit");
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("Sorry, an error occurred", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task SaveWithAnImageRedirectsToQuestions()
        {
            AssertRedirect(await Save("3", new byte[300000], "\"image.png\""), "/Questions");
        }

        [Fact]
        public async Task SaveWithNoImageChosenRedirectsToQuestions()
        {
            // An empty part with an empty file name is what a browser sends when no file is
            // chosen.
            AssertRedirect(await Save("3", new byte[0], "\"\""), "/Questions");
        }

        [Fact]
        public async Task SaveWithAnInvalidOrderShowsTheFormAgain()
        {
            var response = await Save("abc", new byte[0], "\"\"");
            var html = await response.Content.ReadAsStringAsync();
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // &#39; is the HTML-encoded apostrophe in the rendered validation message.
            Assert.Contains("The value &#39;abc&#39; is not valid for Order.", html);
            Assert.Contains("name=\"QuestionText\" type=\"text\" value=\"hello\"", html);
            Assert.Contains("name=\"SortOrder\" type=\"text\" value=\"abc\"", html);
            // The form shown again keeps the posted values, so two is selected for Group and one
            // for Type.
            Assert.Equal("one xyz *two three", Options(html, "Group"));
            Assert.Equal("*one two qwerty three", Options(html, "Type"));
        }

        private static void AssertRedirect(HttpResponseMessage response, string location)
        {
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            // OriginalString returns the Location exactly as sent, so a relative path such as
            // /Questions compares as text.
            Assert.Equal(location, response.Headers.Location.OriginalString);
        }

        /// <summary>
        /// Posts the edit form as a browser does, with the image as its file part.
        /// </summary>
        private Task<HttpResponseMessage> Save(string order, byte[] image, string fileName)
        {
            var file = new ByteArrayContent(image);
            var form = new MultipartFormDataContent();
            form.Add(new StringContent("1"), "ID");
            form.Add(new StringContent("hello"), "QuestionText");
            form.Add(new StringContent(order), "SortOrder");
            form.Add(new StringContent("two"), "Group");
            form.Add(new StringContent("one"), "Type");
            // The names carry their own quotes so that the header holds them as quoted strings, as
            // a browser writes them.
            file.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "\"questionImage\"",
                FileName = fileName
            };
            form.Add(file);
            return client.PostAsync("/Questions/Edit", form);
        }

        /// <summary>
        /// The option values of a drop-down, the selected one marked with a star.
        /// </summary>
        private static string Options(string html, string name)
        {
            // Singleline lets .*? span line breaks, and the lazy match stops at the first
            // </select> after the named select.
            var select = Regex.Match(html, "<select id=\"" + name + "\".*?</select>", RegexOptions.Singleline).Value;
            // Group 1 matches only when selected="selected" comes before value. For example,
            // <option selected="selected" value="xyz"> gives *xyz and <option value="one"> gives
            // one.
            return string.Join(" ", Regex.Matches(select, "<option( selected=\"selected\")? value=\"(\\w+)\"")
                .Cast<Match>()
                .Select(option => (option.Groups[1].Success ? "*" : "") + option.Groups[2].Value));
        }
    }
}
