/*
 * Drives the agent detail page through its HTML forms. Submit loads a blank detail page to lift an
 * antiforgery token, posts the fields with it, and returns the final path with the decoded HTML.
 * The path shows whether an action stayed on its page or redirected to the agent list. Records are
 * seeded through the JSON AddAgent call under a fresh NewCode and read back through Db.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using torriRo.Common;
using Xunit;

namespace torriRo.Tests
{
    /// <summary>
    /// The agent detail page and its Add, Update and DeleteAgent forms, posted with the page's antiforgery token.
    /// </summary>
    public class AddEditAgentTests : AppTests
    {
        public AddEditAgentTests(WebApplicationFactory<Program> factory) : base(factory) { }

        private async Task<(string path, string html)> Submit(string action, params (string name, string value)[] fields)
        {
            var page = await Client.GetStringAsync("/AgentMaster/AddEditAgent?AutoId=-1");
            // The token is matched only with its attributes in exactly this order; if the markup
            // differs, Groups[1].Value is empty and the post carries an empty token.
            var token = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            var form = fields.Select(f => new KeyValuePair<string, string>(f.name, f.value)).Append(new KeyValuePair<string, string>("__RequestVerificationToken", token));
            var response = await Client.PostAsync("/AgentMaster/" + action, new FormUrlEncodedContent(form));
            // The client follows redirects, so RequestUri is that of the last request and tells a
            // redirect to /AgentMaster from a page rendered in place; HtmlDecode lets asserts
            // match encoded characters.
            return (response.RequestMessage.RequestUri.AbsolutePath, WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync()));
        }

        /// <summary>
        /// Seeds an agent through the JSON AddAgent action and returns the AutoId its reply
        /// carries.
        /// </summary>
        private async Task<int> NewAgent(string code) => (await AddAgent("detail agent", code)).body.GetProperty("AutoId").GetInt32();

        [Fact]
        public async Task AddEditAgent_OpensBlankOrStoredRecord_AndAnUnknownIdGoesToTheList()
        {
            var code = NewCode();
            var id = await NewAgent(code);

            var blank = await Client.GetStringAsync("/AgentMaster/AddEditAgent?AutoId=-1");
            Assert.Contains("$('#ebtnAdd').prop(\"disabled\", false);", blank);
            Assert.DoesNotContain("detail agent", blank);
            var stored = await Client.GetStringAsync("/AgentMaster/AddEditAgent?AutoId=" + id);
            Assert.Contains("$('#ebtnUpdate').prop(\"disabled\", false);", stored);
            Assert.Contains("value=\"" + code + "\"", stored);
            // Both forms post the country, and the Update form's inputs are not disabled.
            Assert.Equal(2, Regex.Matches(stored, "name=\"COUNTRY\"").Count);
            Assert.DoesNotContain(" disabled />", stored);
            Assert.DoesNotContain("field-validation-error", stored);
            // GetAsync follows the redirect, so the path checked next is the list page's, which
            // must show the not-found message.
            var unknown = await Client.GetAsync("/AgentMaster/AddEditAgent?AutoId=999999");
            Assert.Equal("/AgentMaster", unknown.RequestMessage.RequestUri.AbsolutePath);
            Assert.Contains(privetecConfig.MsgDataNotFound, await unknown.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Add_InsertsTheRecord_AndAnEmptyNameShowsTheError()
        {
            var code = NewCode();
            var (_, html) = await Submit("Add", ("AGENT_NAME", "added agent"), ("COUNTRY", "JP"), ("AGENT_CODE", code), ("COMM_RATE", "1.50"));
            Assert.Contains("Successfully added data", html);
            (_, html) = await Submit("Add", ("AGENT_NAME", ""), ("AGENT_CODE", code));
            Assert.Contains("The Agent Name field is required.", html);

            using var db = Db();
            var saved = db.AgentMasters.Single(a => a.AGENT_CODE == code);
            Assert.Equal(("added agent", "JP", 1.50m), (saved.AGENT_NAME, saved.COUNTRY, saved.COMM_RATE));
        }

        [Fact]
        public async Task Update_SavesTheEdit_RefusesAStaleOne_AndAGoneRecordGoesToTheList()
        {
            var code = NewCode();
            var id = await NewAgent(code);
            (string, string)[] Edit(string name, string lastUpdate) =>
                new[] { ("AutoId", id.ToString()), ("AGENT_NAME", name), ("COUNTRY", "FR"), ("AGENT_CODE", code), ("COMM_RATE", "3"), ("LastUpdate", lastUpdate) };

            // The Update and Delete forms of the page that comes back carry the new LastUpdate.
            string Token(string page) => Regex.Matches(page, "name=\"LastUpdate\" value=\"([^\"]*)\"").Select(m => m.Groups[1].Value).Distinct().Single();
            // The first Update, with an empty LastUpdate, is sent to get the page's current token;
            // its outcome is not asserted.
            var (_, html) = await Submit("Update", Edit("first agent", ""));
            var first = Token(html);
            (_, html) = await Submit("Update", Edit("updated agent", first));
            Assert.Contains("Successfully saved changes.", html);
            var lastUpdate = Token(html);
            (_, html) = await Submit("Update", Edit("stale agent", first));
            Assert.Contains(privetecConfig.ExMsgRecChanged, html);
            using (var db = Db())
            {
                var saved = db.AgentMasters.Find(id);
                Assert.Equal(("updated agent", "FR"), (saved.AGENT_NAME, saved.COUNTRY));
            }

            // Deletes with the newest token, then updates the deleted record, which must redirect
            // to the list with ExMsgRecDeleted.
            await Submit("DeleteAgent", ("AutoId", id.ToString()), ("LastUpdate", lastUpdate));
            var (path, gone) = await Submit("Update", Edit("gone agent", lastUpdate));
            Assert.Equal("/AgentMaster", path);
            Assert.Contains(privetecConfig.ExMsgRecDeleted, gone);
        }

        [Fact]
        public async Task DeleteAgent_RemovesTheRecord_AndAStaleOneStaysWithTheError()
        {
            var code = NewCode();
            var id = await NewAgent(code);

            // A LastUpdate that does not match keeps the user on the DeleteAgent page with
            // ExMsgRecChanged.
            var (path, html) = await Submit("DeleteAgent", ("AutoId", id.ToString()), ("LastUpdate", "2001-01-01"));
            Assert.Equal("/AgentMaster/DeleteAgent", path);
            Assert.Contains(privetecConfig.ExMsgRecChanged, html);
            (path, html) = await Submit("DeleteAgent", ("AutoId", id.ToString()), ("LastUpdate", ""));
            Assert.Equal("/AgentMaster", path);
            Assert.Contains("Data has been successfull deleted !", html);

            using var db = Db();
            Assert.False(db.AgentMasters.Any(a => a.AutoId == id));
        }
    }
}
