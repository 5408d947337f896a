/*
 * Renders pages over HTTP and checks their text: the Home pages; the agent list, whose markup must
 * point the grid at GetAgentViewList and whose linked /lib files must all be served; and the
 * read-only agent page, for a seeded agent and for an unknown id.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace torriRo.Tests
{
    /// <summary>
    /// The Home pages, the agent list page and the read-only agent page.
    /// </summary>
    public class PageTests : AppTests
    {
        public PageTests(WebApplicationFactory<Program> factory) : base(factory) { }

        [Fact]
        public async Task HomePages_ShowTheirMessages()
        {
            Assert.Contains("Your application description page.", await Client.GetStringAsync("/Home/About"));
            Assert.Contains("Your contact page.", await Client.GetStringAsync("/Home/Contact"));
        }

        [Fact]
        public async Task AgentList_RendersWithItsScriptsAndStyles()
        {
            var html = await Client.GetStringAsync("/AgentMaster");

            Assert.Contains("/AgentMaster/GetAgentViewList", html);
            // Collects each src or href under /lib, which Program serves from node_modules, so a
            // missing npm package shows up as a failed fetch named by its URL.
            var urls = Regex.Matches(html, "(?:src|href)=\"(/lib/[^\"]+)\"").Select(m => m.Groups[1].Value).ToList();
            Assert.Contains(urls, u => u.EndsWith("ej2-grids.min.js"));
            foreach (var url in urls)
                Assert.True((await Client.GetAsync(url)).StatusCode == HttpStatusCode.OK, url);
        }

        [Fact]
        public async Task ViewAgent_ShowsTheAgent_AndAnUnknownIdRenders()
        {
            var code = NewCode();
            var id = (await AddAgent("viewed agent", code)).body.GetProperty("AutoId").GetInt32();

            var html = await Client.GetStringAsync("/AgentMaster/ViewAgent?AutoId=" + id);
            Assert.Contains("viewed agent", html);
            Assert.Contains(code, html);
            // A negative id must render with status 200; an exception would reach the /Home/Error
            // handler, which answers with 500.
            var unknown = await Client.GetAsync("/AgentMaster/ViewAgent?AutoId=-5");
            Assert.Equal(HttpStatusCode.OK, unknown.StatusCode);
        }
    }
}
