namespace QualaRix.Models
{
    /// <summary>
    /// An event type is identified by the pair of EventCode and HardwareType; the same code may be
    /// listed for several hardware types.
    /// </summary>
    internal class PWEventType
    {
        public int EventCode { get; set; }
        /// <summary>
        /// The hardware type number, compared with the hardware type constants in ProWatchConstants.
        /// </summary>
        public int HardwareType { get; set; }
        public string Description { get; set; }
    }
}
