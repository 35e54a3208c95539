using QualaRix.Client;
using QualaRix.Constants;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace QualaRix.Tests
{
    /// <summary>
    /// The jobs that the events and data services carry, through ProWatchClient against the server
    /// stand-in, which plays the door hardware through its stand-in endpoints.
    /// </summary>
    [Collection("Server")]
    public class ProWatchClientEventsTests
    {
        private readonly ServerFixture _server;

        public ProWatchClientEventsTests(ServerFixture server)
        {
            _server = server;
        }

        private static Task<T> Next<T>(Action<EventHandler<T>> subscribe)
        {
            var received = new TaskCompletionSource<T>();
            subscribe((sender, e) => received.TrySetResult(e));
            return received.Task;
        }

        private async Task<ProWatchClient> ConnectAsync()
        {
            var client = _server.CreateClient();
            var connected = Next<EventArgs>(h => client.Connected += new EventHandler(h));
            await client.Connect();
            await connected.Within();
            return client;
        }

        private async Task<string> PostEventAsync(int eventCode, string hardwareId)
        {
            var json = await _server.PostAsync("simulate/events", $$"""{"EventCode":{{eventCode}},"HardwareID":"{{hardwareId}}"}""");
            return JsonDocument.Parse(json).RootElement.GetProperty("EventID").GetString();
        }

        [Fact]
        public async Task ConnectAndDisconnect_RaiseConnectedAndDisconnected()
        {
            var client = await ConnectAsync();
            var disconnected = Next<EventArgs>(h => client.Disconnected += new EventHandler(h));

            await client.Disconnect();

            await disconnected.Within();
        }

        [Fact]
        public async Task MomentaryUnlock_ComesBackAsReaderEventAndTemporaryOpenUnlockedState()
        {
            var client = await ConnectAsync();
            var triggered = Next<EventTriggeredEventArgs>(h => client.EventTriggered += h);
            var updated = Next<DoorStateUpdatedEventArgs>(h => client.StateUpdated += h);

            client.MomentaryUnlock("0x00D1000000000004");

            var acEvent = (await triggered.Within()).Event;
            Assert.Equal(("500_8", "AP_0x00D1000000000004"), (acEvent.EventTypeId, acEvent.SourceId));
            var state = await updated.Within();
            Assert.Equal(("0x00C1000000000002", DoorStatusId.Open, DoorStatusId.Unlocked, true, 5000),
                (state.DoorId, state.DoorPosition, state.ReaderMode, state.ShouldRevert, state.TimeoutMs));
            await client.Disconnect();
        }

        [Fact]
        public async Task InputPointEvent_ComesFromTheDoorAndChangesOnlyItsPosition()
        {
            var client = await ConnectAsync();
            var triggered = Next<EventTriggeredEventArgs>(h => client.EventTriggered += h);
            var updated = Next<DoorStateUpdatedEventArgs>(h => client.StateUpdated += h);

            var eventId = await PostEventAsync(10900, "0x00D1000000000002");

            var acEvent = (await triggered.Within()).Event;
            Assert.Equal((eventId, "10900_9", "0x00C1000000000001"), (acEvent.Id, acEvent.EventTypeId, acEvent.SourceId));
            var state = await updated.Within();
            Assert.Equal(("0x00C1000000000001", DoorStatusId.Closed, null, false), (state.DoorId, state.DoorPosition, state.ReaderMode, state.ShouldRevert));
            await client.Disconnect();
        }

        [Fact]
        public async Task EventOfOtherHardwareType_IsNotRelayed()
        {
            var client = await ConnectAsync();
            var triggered = Next<EventTriggeredEventArgs>(h => client.EventTriggered += h);

            await PostEventAsync(700, "0x00D1000000000003");
            var readerEventId = await PostEventAsync(900, "0x00D1000000000001");

            Assert.Equal(readerEventId, (await triggered.Within()).Event.Id);
            await client.Disconnect();
        }

        [Fact]
        public async Task AcknowledgeAlarm_ComesBackAsDispositionWithState4()
        {
            var client = await ConnectAsync();
            var disposition = Next<AlarmUpdatedEventArgs>(h => client.AlarmDispositionChanged += h);
            var eventId = await PostEventAsync(603, "0x00D1000000000001");

            await client.AcknowledgeAlarm(eventId);

            var update = await disposition.Within();
            Assert.Equal((eventId, 4), (update.EventId, update.Request.State));
            await client.Disconnect();
        }

        [Fact]
        public async Task BadgeChange_ComesBackAsCredentialHolderChanged()
        {
            var client = await ConnectAsync();
            var changed = Next<CredentialHolderChangedEventArgs>(h => client.CredentialHolderChanged += h);

            await _server.PostAsync("simulate/badges/0x00F1000000000003", """{"LastName":"Andersen"}""");

            Assert.Equal("0x00F1000000000003", (await changed.Within()).CredentialHolderId);
            await client.Disconnect();
        }
    }
}
