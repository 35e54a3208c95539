using QualaRix.Client;
using QualaRix.Constants;
using QualaRix.Models;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace QualaRix.Tests
{
    /// <summary>
    /// The jobs that call the REST API, through ProWatchClient against the server stand-in.
    /// </summary>
    [Collection("Server")]
    public class ProWatchClientApiTests
    {
        private readonly ServerFixture _server;

        public ProWatchClientApiTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public async Task CheckCredentials_AcceptsTheAdminUserAndRefusesAWrongPassword()
        {
            Assert.True(await _server.CreateClient().CheckCredentials());

            // A wrong password is not a false result; it throws, and the exception carries the
            // HTTP status.
            var error = await Assert.ThrowsAsync<ApiClientException>(() => _server.CreateClient("user", "wrong").CheckCredentials());
            Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
        }

        [Fact]
        public async Task GetDoorControllers_ListsOnlyInstalledPanels()
        {
            // Only two controllers come back, so panels that the seeded data marks as not
            // installed are left out.
            var controllers = await _server.CreateClient().GetDoorControllersAsync();

            Assert.Equal(["0x00B1000000000001", "0x00B1000000000002"], controllers.Select(c => c.Id).OrderBy(id => id));
            Assert.All(controllers, c => Assert.Equal("T_DoorController", c.InstanceTypeId));
        }

        [Fact]
        public async Task GetDoors_GivesDoorsWithAnInstalledReaderAndEachReaderAsAccessPoint()
        {
            var client = _server.CreateClient();
            // GetDoorsAsync takes the controllers found first and gives doors and access points in
            // one flat list, told apart by InstanceTypeId.
            var units = (await client.GetDoorsAsync(await client.GetDoorControllersAsync())).ToList();

            // Each door's parent is its controller, and ToDictionary would throw if a door id
            // appeared twice.
            var doors = units.Where(u => u.InstanceTypeId == "T_Door").ToDictionary(u => u.Id, u => u.ParentUnitId);
            Assert.Equal(new Dictionary<string, string>
            {
                ["0x00C1000000000001"] = "0x00B1000000000001",
                ["0x00C1000000000002"] = "0x00B1000000000002",
            }, doors);
            var accessPoints = units.Where(u => u.InstanceTypeId == "T_AccessPoint").OrderBy(u => u.Id).Select(u => (u.Id, u.ParentUnitId));
            // An access point's id is its reader's hardware id with an AP_ prefix, and its parent
            // is the door. Door 0x00C1000000000002 has two readers, so it has two access points.
            Assert.Equal([("AP_0x00D1000000000001", "0x00C1000000000001"), ("AP_0x00D1000000000004", "0x00C1000000000002"), ("AP_0x00D1000000000005", "0x00C1000000000002")], accessPoints);
        }

        [Fact]
        public async Task GetEventTypes_KeepsReaderAndInputPointTypesOnceWithTheIdsOfEvents()
        {
            var eventTypes = (await _server.CreateClient().GetEventTypesAsync()).ToList();

            // Equal counts before and after Distinct show that no id repeats, even when one code
            // is both a reader and an input-point type.
            Assert.Equal(eventTypes.Count, eventTypes.Select(e => e.Id).Distinct().Count());
            // An id joins the event code and a type suffix (_8 for the reader form, _9 for the
            // input-point form), and the name puts the code before the text.
            Assert.Equal("601: Door Unlocked", eventTypes.Single(e => e.Id == "601_8").Name);
            Assert.Contains(eventTypes, e => e.Id == "10900_9");
            Assert.All(eventTypes, e => Assert.True(e.Id.EndsWith("_8") || e.Id.EndsWith("_9"), e.Id));
        }

        [Fact]
        public async Task Lock_ChangesTheReaderModeThatTheDoorStatusShows()
        {
            var client = _server.CreateClient();
            var before = await client.GetDoorStatusAsync("0x00D1000000000001");

            // Lock is not awaited, so the status read straight after it depends on the change
            // having reached the server before Lock returned.
            client.Lock("0x00D1000000000001");

            var after = await client.GetDoorStatusAsync("0x00D1000000000001");
            Assert.Equal((DoorStatusId.Closed, DoorStatusId.CardAndPin), (before.Position, before.ReaderMode));
            // Only the reader mode changes, from CardAndPin to Locked, and the position stays
            // Closed.
            Assert.Equal((DoorStatusId.Closed, DoorStatusId.Locked), (after.Position, after.ReaderMode));
        }

        [Fact]
        public async Task SearchCredentialHolders_StopsAtTheLimitAndSaysThereIsMore()
        {
            // With a limit of 2 and more than two matches, exactly two come back and SearchMore is
            // set.
            var results = await _server.CreateClient().SearchCredentialHoldersAsync("son", 2);

            Assert.Equal(2, results.Results.Count());
            Assert.True(results.SearchMore);
            Assert.All(results.Results, r => Assert.Contains("son", r.Name));
        }

        [Fact]
        public async Task SearchCredentialHolders_MatchesABadgeThatHasNoFirstName()
        {
            // The only match is a badge with no first name, so the search still matches on the
            // last name when the first name is missing.
            var results = await _server.CreateClient().SearchCredentialHoldersAsync("Oka", 10);

            Assert.Equal(["0x00F1000000000006"], results.Results.Select(r => r.Id));
        }

        [Fact]
        public async Task GetCredentialHolder_GivesPhotoBadgeTypeAndCustomField()
        {
            var holder = await _server.CreateClient().GetCredentialHolderAsync("0x00F1000000000001");

            Assert.Equal("Alice Johnson", holder.Name);
            // The badge type is given by its description, Employee, and not by its id. The photo
            // is decoded into an image 4 pixels wide.
            Assert.Equal(["Employee"], holder.CredentialHolderTypes);
            Assert.Equal(4, holder.Image.Width);
            Assert.Equal("Blue", holder.Properties.Single(p => p.Key == "BADGE_EYECOLOR").Value);
        }

        [Fact]
        public void BadgeConverters_ReadBothBadgeTypeFormsAndWriteWhatTheyRead()
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            // BadgeType is given as a plain string in one document and as an object in the other,
            // and both forms must read to the same id, 0x01.
            var asString = JsonSerializer.Deserialize<PWBadge>("""{"BadgeType":"0x01","CustomBadgeFields":[{"Name":"BADGE_EYECOLOR","Value":"Blue"}]}""", options);
            var asObject = JsonSerializer.Deserialize<PWBadge>("""{"BadgeType":{"BadgeTypeID":"0x01","Description":"Employee"}}""", options);

            Assert.Equal("0x01", asString.BadgeType);
            Assert.Equal("0x01", asObject.BadgeType);
            // The Name/Value array is read into a lookup keyed by the field name.
            Assert.Equal("Blue", asString.CustomBadgeFields["BADGE_EYECOLOR"]);

            // Serialize is called without options, so the property names keep their declared
            // casing. The checks show that BadgeType is written back as a string and that the
            // fields are written back as the same Name/Value array.
            var written = JsonSerializer.Serialize(asString);
            Assert.Contains("\"BadgeType\":\"0x01\"", written);
            Assert.Contains("\"CustomBadgeFields\":[{\"Name\":\"BADGE_EYECOLOR\",\"Value\":\"Blue\"}]", written);
        }
    }
}
