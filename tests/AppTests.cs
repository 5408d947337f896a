/*
 * Base for the test classes. The class fixture gives each test class one WebApplicationFactory,
 * which starts the app through Program, and each test instance takes a client from it. Db opens a
 * context on the connection string that Program stored in privetecConfig, so the client must have
 * been created first, as the constructor does.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using torriRo.Common;
using torriRo.DAL;
using Xunit;

namespace torriRo.Tests
{
    /// <summary>
    /// Runs the app as Program joins it, against its PostgreSQL database, with the calls the tests share.
    /// </summary>
    public abstract class AppTests : IClassFixture<WebApplicationFactory<Program>>
    {
        protected readonly HttpClient Client;

        protected AppTests(WebApplicationFactory<Program> factory)
        {
            Client = factory.CreateClient();
        }

        public static AgentContext Db() =>
            new AgentContext(new DbContextOptionsBuilder<AgentContext>().UseNpgsql(privetecConfig.AgencyConnection).Options);

        /// <summary>
        /// Ten upper-case hex characters from a new Guid, within the 20 of AGENT_CODE and the 10 of
        /// CountryMaster.CODE.
        /// </summary>
        public static string NewCode() => Guid.NewGuid().ToString("N").Substring(0, 10).ToUpper();

        protected async Task<(HttpStatusCode status, JsonElement body)> Post(string action, string json)
        {
            var response = await Client.PostAsync("/AgentMaster/" + action, new StringContent(json, Encoding.UTF8, "application/json"));
            return (response.StatusCode, JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement);
        }

        protected Task<(HttpStatusCode status, JsonElement body)> AddAgent(string name, string code) =>
            Post("AddAgent", $"{{\"action\":\"insert\",\"value\":{{\"AGENT_NAME\":\"{name}\",\"AGENT_CODE\":\"{code}\",\"COUNTRY\":\"IN\",\"COMM_RATE\":2.5}}}}");
    }
}
