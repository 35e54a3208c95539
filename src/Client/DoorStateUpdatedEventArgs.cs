namespace QualaRix.Client;

using System;

/// <summary>
/// A null position or reader mode leaves that part of the door state unchanged. ShouldRevert asks
/// for the state from before this update to come back after TimeoutMs.
/// </summary>
internal class DoorStateUpdatedEventArgs : EventArgs
{
    public string DoorId { get; }
    public string DoorPosition { get; }
    public string ReaderMode { get; }
    public bool ShouldRevert { get; }
    public int TimeoutMs { get; }

    public DoorStateUpdatedEventArgs(string doorId, string doorPosition, string readerMode, bool shouldRevert, int timeoutMs)
    {
        this.DoorId = doorId;
        this.DoorPosition = doorPosition;
        this.ReaderMode = readerMode;
        this.ShouldRevert = shouldRevert;
        this.TimeoutMs = timeoutMs;
    }
}
