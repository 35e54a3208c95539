using QualaRix.Client;
using QualaRix.Constants;
using QualaRix.Plugin;
using System.Threading.Tasks;
using VideoOS.Platform.AccessControl.Alarms;
using Xunit;

namespace QualaRix.Tests
{
    /// <summary>
    /// With the refusing licence, the host's side of the plug-in reaches neither the server nor the
    /// host's alarms.
    /// </summary>
    [Collection("Server")]
    public class LicenceTests
    {
        private readonly ServerFixture _server;

        public LicenceTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public async Task DoorCommand_IsRefusedAndReachesNoServer()
        {
            var system = new QualaRixSystem { ACAlarmRepository = new ACAlarmRepository() };
            // Init takes a null configuration, because the command is refused before any
            // configuration would be read.
            system.Init(null);
            system.SetProperties(
            [
                new("ACUser", "user"),
                new("ACPassword", "pass"),
                new("ACProWatchApiUrl", _server.ApiUrl),
            ]);

            // The command names the door 0x00C1000000000002, but the check below reads reader
            // 0x00D1000000000004, which the API tests place on that door; its mode staying
            // CardOnly shows the unlock never reached the server.
            var result = system.CommandManager.ExecuteCommand("0x00C1000000000002", "DC_Unlock");
            system.Close();

            Assert.False(result.Success);
            Assert.StartsWith("License is not valid.", result.ErrorMessage);
            var state = await _server.CreateClient().GetDoorStatusAsync("0x00D1000000000004");
            Assert.Equal(DoorStatusId.CardOnly, state.ReaderMode);
        }

        [Fact]
        public async Task AlarmDisposition_ReachesNoAlarm()
        {
            var client = await _server.ConnectAsync();
            var repository = new ACAlarmRepository();
            var synchronizer = new AlarmSynchronizer(client, repository);
            // The handler is attached before the event is posted and cleared, so the disposition
            // cannot arrive before anything listens for it.
            var disposition = ServerFixture.Next<AlarmUpdatedEventArgs>(h => client.AlarmDispositionChanged += h);
            var eventId = await _server.PostEventAsync(603, "0x00D1000000000004");

            await client.ClearAlarm(eventId);

            Assert.Equal(eventId, (await disposition.Within()).EventId);
            // The client did report the disposition, so the empty repository shows that the
            // synchronizer dropped it.
            Assert.Null(repository.GetAlarmState(eventId));
            synchronizer.Close();
            await client.Disconnect();
        }
    }
}
