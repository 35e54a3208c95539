/*
 * Tracks a door's position and reader mode as status ID strings and turns them into a platform
 * state with a matching icon. Update changes each part only when the new value is non-empty and in
 * the known set, so bad input keeps the old value, and it returns the same instance. ToACState
 * reports a single Unknown state with no extra properties when either part is missing or unknown.
 */
using QualaRix.Constants;
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Plugin;

namespace QualaRix.Wrappers
{
    public class DoorState
    {
        /// <summary>
        /// These defaults are always replaced by the constructor, which stores any value it is
        /// given, null included, without checking.
        /// </summary>
        public string Position { get; private set; } = DoorStatusId.Closed;
        public string ReaderMode { get; private set; } = DoorStatusId.Locked;

        public DoorState(string doorPosition, string readerMode)
        {
            Position = doorPosition;
            ReaderMode = readerMode;
        }

        public string GetIconKey()
        {
            // An unknown value in either part decides the icon before position or mode is looked
            // at.
            if (Position == DoorStatusId.Unknown || ReaderMode == DoorStatusId.Unknown)
            {
                return ACBuiltInIconKeys.DoorUnknown;
            }

            if (Position == DoorStatusId.Open)
            {
                // Any reader mode other than Unlocked counts as locked for the icon.
                return ReaderMode == DoorStatusId.Unlocked
                    ? ACBuiltInIconKeys.DoorOpenUnlocked
                    : ACBuiltInIconKeys.DoorOpenLocked;
            }

            return ReaderMode == DoorStatusId.Unlocked
                ? ACBuiltInIconKeys.DoorClosedUnlocked
                : ACBuiltInIconKeys.DoorClosedLocked;
        }

        public DoorState Update(string newPosition, string newReaderMode)
        {
            // Values outside the known sets are ignored rather than rejected, so Update("Ajar",
            // null) changes nothing.
            if (!string.IsNullOrEmpty(newPosition) && DoorStatusId.Positions.Contains(newPosition)) Position = newPosition;
            if (!string.IsNullOrEmpty(newReaderMode) && DoorStatusId.Modes.Contains(newReaderMode)) ReaderMode = newReaderMode;

            return this;
        }

        public ACState ToACState(string doorId, IEnumerable<ACProperty> additionalProperties)
        {
            if (string.IsNullOrEmpty(doorId))
            {
                // An empty ID is also reported as ArgumentNullException.
                throw new ArgumentNullException(nameof(doorId), "Door ID cannot be null or empty");
            }
            // Repeats the checks because the constructor allows null: a null position with an
            // Unlocked mode would make GetIconKey return DoorClosedUnlocked, while here it becomes
            // Unknown.
            if (string.IsNullOrEmpty(Position) || Position == DoorStatusId.Unknown || string.IsNullOrEmpty(ReaderMode) || ReaderMode == DoorStatusId.Unknown)
            {
                return new ACState(doorId, [DoorStatusId.Unknown], ACBuiltInIconKeys.DoorUnknown, null);
            }
            // Both the position and the mode are reported as separate status IDs, alongside the
            // icon key and the caller's extra properties.
            return new ACState(doorId, [Position, ReaderMode], GetIconKey(), additionalProperties);
        }

        public override string ToString()
        {
            return $"Door Position: {Position}, Reader Mode: {ReaderMode}";
        }
    }
}
