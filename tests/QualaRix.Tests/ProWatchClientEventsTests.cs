using QualaRix.Client;
using QualaRix.Constants;
using System;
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

        [Fact]
        public async Task ConnectAndDisconnect_RaiseConnectedAndDisconnected()
        {
            var client = await _server.ConnectAsync();
            var disconnected = ServerFixture.Next<EventArgs>(h => client.Disconnected += new EventHandler(h));

            await client.Disconnect();

            await disconnected.Within();
        }

        [Fact]
        public async Task MomentaryUnlock_ComesBackAsReaderEventAndTemporaryOpenUnlockedState()
        {
            var client = await _server.ConnectAsync();
            var triggered = ServerFixture.Next<EventTriggeredEventArgs>(h => client.EventTriggered += h);
            var updated = ServerFixture.Next<DoorStateUpdatedEventArgs>(h => client.StateUpdated += h);

            // MomentaryUnlock is a reader command, so the event's source is the access point
            // AP_0x00D1000000000004 and its type carries the _8 reader suffix.
            client.MomentaryUnlock("0x00D1000000000004");

            var acEvent = (await triggered.Within()).Event;
            Assert.Equal(("500_8", "AP_0x00D1000000000004"), (acEvent.EventTypeId, acEvent.SourceId));
            var state = await updated.Within();
            // The reader belongs to door 0x00C1000000000002, which shows Open and Unlocked only
            // for a while: ShouldRevert is set, with a 5000 ms timeout before the earlier state
            // returns.
            Assert.Equal(("0x00C1000000000002", DoorStatusId.Open, DoorStatusId.Unlocked, true, 5000),
                (state.DoorId, state.DoorPosition, state.ReaderMode, state.ShouldRevert, state.TimeoutMs));
            await client.Disconnect();
        }

        [Fact]
        public async Task InputPointEvent_ComesFromTheDoorAndChangesOnlyItsPosition()
        {
            var client = await _server.ConnectAsync();
            var triggered = ServerFixture.Next<EventTriggeredEventArgs>(h => client.EventTriggered += h);
            var updated = ServerFixture.Next<DoorStateUpdatedEventArgs>(h => client.StateUpdated += h);

            // Code 10900 on an input point gives the _9 type. Its source is the door
            // 0x00C1000000000001 and not an access point, and the state update carries only a
            // position, with a null reader mode and no revert.
            var eventId = await _server.PostEventAsync(10900, "0x00D1000000000002");

            var acEvent = (await triggered.Within()).Event;
            Assert.Equal((eventId, "10900_9", "0x00C1000000000001"), (acEvent.Id, acEvent.EventTypeId, acEvent.SourceId));
            var state = await updated.Within();
            Assert.Equal(("0x00C1000000000001", DoorStatusId.Closed, null, false), (state.DoorId, state.DoorPosition, state.ReaderMode, state.ShouldRevert));
            await client.Disconnect();
        }

        [Fact]
        public async Task EventOfInputPointInNoLogicalDevice_IsStillRelayed()
        {
            var client = await _server.ConnectAsync();
            var triggered = ServerFixture.Next<EventTriggeredEventArgs>(h => client.EventTriggered += h);

            var eventId = await _server.PostEventAsync(10900, "0x00D100000000000A");

            var acEvent = (await triggered.Within()).Event;
            // An input point outside any logical device has no door to name, so the event still
            // arrives, with a null source.
            Assert.Equal((eventId, "10900_9", null), (acEvent.Id, acEvent.EventTypeId, acEvent.SourceId));
            await client.Disconnect();
        }

        [Fact]
        public async Task EventOfOtherHardwareType_IsNotRelayed()
        {
            var client = await _server.ConnectAsync();
            var triggered = ServerFixture.Next<EventTriggeredEventArgs>(h => client.EventTriggered += h);

            // The 700 event is posted first and the 900 reader event second. Next keeps only the
            // first event raised, so getting the reader event's id shows the 700 event was dropped
            // and not just delayed.
            await _server.PostEventAsync(700, "0x00D1000000000003");
            var readerEventId = await _server.PostEventAsync(900, "0x00D1000000000001");

            Assert.Equal(readerEventId, (await triggered.Within()).Event.Id);
            await client.Disconnect();
        }

        [Fact]
        public async Task AcknowledgeAlarm_ComesBackAsDispositionWithState4()
        {
            var client = await _server.ConnectAsync();
            var disposition = ServerFixture.Next<AlarmUpdatedEventArgs>(h => client.AlarmDispositionChanged += h);
            var eventId = await _server.PostEventAsync(603, "0x00D1000000000001");

            await client.AcknowledgeAlarm(eventId);

            var update = await disposition.Within();
            // Acknowledging comes back from the server as a disposition for the same event id with
            // request state 4.
            Assert.Equal((eventId, 4), (update.EventId, update.Request.State));
            await client.Disconnect();
        }

        [Fact]
        public async Task BadgeChange_ComesBackAsCredentialHolderChanged()
        {
            var client = await _server.ConnectAsync();
            var changed = ServerFixture.Next<CredentialHolderChangedEventArgs>(h => client.CredentialHolderChanged += h);

            // Changing a badge through the simulate endpoint is reported back with the badge id as
            // the credential holder id.
            await _server.PostAsync("simulate/badges/0x00F1000000000003", """{"LastName":"Andersen"}""");

            Assert.Equal("0x00F1000000000003", (await changed.Within()).CredentialHolderId);
            await client.Disconnect();
        }
    }
}
