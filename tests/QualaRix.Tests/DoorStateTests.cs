/*
 * Checks the door-state wrapper without a server: which position and reader-mode values Update
 * accepts, how ToACState turns a position and a mode into host state ids and an icon, and which
 * icon GetIconKey picks.
 */
using QualaRix.Constants;
using QualaRix.Wrappers;
using VideoOS.Platform.AccessControl;
using Xunit;

namespace QualaRix.Tests
{
    /// <summary>
    /// The rules that the door states rest on.
    /// </summary>
    public class DoorStateTests
    {
        [Fact]
        public void Update_KeepsAValueThatIsNullOrNotListed()
        {
            var state = new DoorState(DoorStatusId.Closed, DoorStatusId.CardOnly);

            // A null position and an unlisted mode are both passed over, so the state keeps Closed
            // and CardOnly; the next call shows that listed values are still taken.
            state.Update(null, "DS_Bogus");
            Assert.Equal((DoorStatusId.Closed, DoorStatusId.CardOnly), (state.Position, state.ReaderMode));

            state.Update(DoorStatusId.Open, DoorStatusId.Unlocked);
            Assert.Equal((DoorStatusId.Open, DoorStatusId.Unlocked), (state.Position, state.ReaderMode));
        }

        [Fact]
        public void ToACState_CollapsesAnUnknownPositionOrModeToTheUnknownState()
        {
            // If either half is unknown, the state becomes the single Unknown id. A null mode
            // counts as unknown here, while a known pair keeps both ids in position-then-mode
            // order.
            var unknownPosition = new DoorState(DoorStatusId.Unknown, DoorStatusId.Locked).ToACState("door", null);
            var unknownMode = new DoorState(DoorStatusId.Open, null).ToACState("door", null);
            var known = new DoorState(DoorStatusId.Open, DoorStatusId.Locked).ToACState("door", null);

            Assert.Equal([DoorStatusId.Unknown], unknownPosition.StateTypeIds);
            Assert.Equal([DoorStatusId.Unknown], unknownMode.StateTypeIds);
            Assert.Equal(ACBuiltInIconKeys.DoorUnknown, unknownMode.IconKey);
            Assert.Equal([DoorStatusId.Open, DoorStatusId.Locked], known.StateTypeIds);
        }

        [Theory]
        [InlineData(DoorStatusId.Open, DoorStatusId.Unlocked, ACBuiltInIconKeys.DoorOpenUnlocked)]
        [InlineData(DoorStatusId.Open, DoorStatusId.CardOnly, ACBuiltInIconKeys.DoorOpenLocked)]
        [InlineData(DoorStatusId.Closed, DoorStatusId.Unlocked, ACBuiltInIconKeys.DoorClosedUnlocked)]
        [InlineData(DoorStatusId.Closed, DoorStatusId.Locked, ACBuiltInIconKeys.DoorClosedLocked)]
        public void GetIconKey_ShowsOpenOrClosedAndUnlockedOrLocked(string position, string mode, string iconKey)
        {
            Assert.Equal(iconKey, new DoorState(position, mode).GetIconKey());
        }
    }
}
