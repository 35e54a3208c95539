namespace QualaRix.Models
{
    /// <summary>
    /// An alarm disposition message from the events service: the event whose alarm changed and its
    /// new state.
    /// </summary>
    internal class PWEventDisposition
    {
        public string EventID { get; set; }
        public string HardwareID { get; set; }
        public pwAlarmState AlarmState { get; set; }
        public int EventCode { get; set; }
        public string EventDesc { get; set; }
    }
}
