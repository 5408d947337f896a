/*
 * Posts JSON bodies shaped like those of the Syncfusion grid and dropdown to the AgentMaster
 * actions and checks the replies. Paged lists come back as an object with result and count, the
 * lookup as a bare array, and saves as the saved record or a BadRequest status. Each test seeds
 * under a fresh NewCode and checks the stored rows through Db, reading the CreatedBy and
 * LastUpdateBy columns with EF.Property.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using torriRo.Common;
using Xunit;

namespace torriRo.Tests
{
    /// <summary>
    /// The JSON actions of the agent list.
    /// </summary>
    public class JsonActionTests : AppTests
    {
        public JsonActionTests(WebApplicationFactory<Program> factory) : base(factory) { }

        [Fact]
        public async Task GetAgentViewList_GivesOnePageAndTheFilteredCount()
        {
            var code = NewCode();
            for (int i = 0; i < 3; i++)
                await AddAgent("agent " + i, code);

            // With three agents under one code, skip 1 and take 2 give the second and third, while
            // count stays 3: it is taken after filtering but before paging.
            var (status, body) = await Post("GetAgentViewList",
                $"{{\"requiresCounts\":true,\"skip\":1,\"take\":2,\"where\":[{{\"isComplex\":false,\"field\":\"AGENT_CODE\",\"operator\":\"equal\",\"value\":\"{code}\"}}]}}");

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal(3, body.GetProperty("count").GetInt32());
            Assert.Equal(new[] { "agent 1", "agent 2" }, body.GetProperty("result").EnumerateArray().Select(r => r.GetProperty("AGENT_NAME").GetString()));
        }

        [Fact]
        public async Task GetCountryList_GivesTheCountries()
        {
            var (status, body) = await Post("GetCountryList", "{\"requiresCounts\":true}");

            Assert.Equal(HttpStatusCode.OK, status);
            var rows = body.GetProperty("result").EnumerateArray().ToList();
            Assert.Equal(body.GetProperty("count").GetInt32(), rows.Count);
            Assert.Contains(rows, r => r.GetProperty("CODE").GetString() == "IN" && r.GetProperty("CODE_DESC").GetString() == "India");
        }

        [Fact]
        public async Task SelectCountry_MatchesInsideTheTextUpToLookupRecCount()
        {
            // The startswith filter on "AN" with ignoreCase is expected to match anywhere in the
            // name, as France shows, and the result is capped at LookupRecCount.
            var (status, body) = await Post("SelectCountry",
                "{\"where\":[{\"isComplex\":false,\"field\":\"CODE_DESC\",\"operator\":\"startswith\",\"value\":\"AN\",\"ignoreCase\":true}]}");

            Assert.Equal(HttpStatusCode.OK, status);
            var names = body.EnumerateArray().Select(r => r.GetProperty("CODE_DESC").GetString()).ToList();
            Assert.Contains("France", names);
            Assert.InRange(names.Count, 1, privetecConfig.LookupRecCount);
            Assert.All(names, n => Assert.Contains("an", n.ToLower()));
        }

        [Fact]
        public async Task AddAgent_InsertsWithCreatedBy_AndRefusesAnEmptyName()
        {
            var code = NewCode();
            var (status, body) = await AddAgent("new agent", code);
            Assert.Equal(HttpStatusCode.OK, status);
            // The empty-name post reuses the code, and the Single below shows it stored nothing
            // beside the first.
            var (badStatus, _) = await AddAgent("", code);
            Assert.Equal(HttpStatusCode.BadRequest, badStatus);

            using var db = Db();
            var saved = db.AgentMasters.Where(a => a.AGENT_CODE == code)
                .Select(a => new { a.AutoId, CreatedBy = EF.Property<string>(a, "CreatedBy") }).Single();
            Assert.Equal(body.GetProperty("AutoId").GetInt32(), saved.AutoId);
            Assert.Equal("TESTUSER", saved.CreatedBy);
        }

        [Fact]
        public async Task AddUpdateAgent_SavesWithLastUpdate_AndRefusesAStaleOne()
        {
            var code = NewCode();
            var id = (await AddAgent("before", code)).body.GetProperty("AutoId").GetInt32();
            string Edit(string name, string lastUpdate) =>
                $"{{\"action\":\"update\",\"value\":{{\"AutoId\":{id},\"AGENT_NAME\":\"{name}\",\"AGENT_CODE\":\"{code}\",\"COUNTRY\":\"SG\",\"COMM_RATE\":4,\"LastUpdate\":{lastUpdate}}}}}";

            // The first update, sent with a null LastUpdate, returns the record's new LastUpdate;
            // GetRawText keeps it as a JSON literal so it can be put back into the next body.
            var first = (await Post("AddUpdateAgent", Edit("first", "null"))).body.GetProperty("LastUpdate").GetRawText();
            // Two users holding the same token on the same day: the one who saves first wins.
            var (status, body) = await Post("AddUpdateAgent", Edit("after", first));
            Assert.Equal(HttpStatusCode.OK, status);
            // A BadRequest here, together with the database still showing "after", means the stale
            // edit left the row untouched.
            Assert.Equal(HttpStatusCode.BadRequest, (await Post("AddUpdateAgent", Edit("stale", first))).status);

            using var db = Db();
            var saved = db.AgentMasters.Where(a => a.AutoId == id)
                .Select(a => new { a.AGENT_NAME, a.COUNTRY, a.LastUpdate, By = EF.Property<string>(a, "LastUpdateBy") }).Single();
            // The stored LastUpdate must equal the one the accepted save returned, so a client can
            // use that value as its next token.
            Assert.Equal(("after", "SG", body.GetProperty("LastUpdate").GetDateTime(), "TESTUSER"), (saved.AGENT_NAME, saved.COUNTRY, saved.LastUpdate, saved.By));
        }

        [Fact]
        public async Task AddUpdateData_InsertsACountry()
        {
            var code = NewCode();
            // AddUpdateData takes the CRUDModel shape for countries; NewCode keeps each run's
            // country key unique.
            var (status, _) = await Post("AddUpdateData", $"{{\"action\":\"insert\",\"value\":{{\"CODE\":\"{code}\",\"CODE_DESC\":\"Testland\"}}}}");

            Assert.Equal(HttpStatusCode.OK, status);
            using var db = Db();
            Assert.Equal("Testland", db.CountryMasters.Find(code).CODE_DESC);
        }
    }
}
