namespace QualaRix.Models
{
    /// <summary>
    /// Alarm states that the client sets and receives.
    /// </summary>
    internal enum pwAlarmState
    {
        ACK,
        CLEAR
    }
}
