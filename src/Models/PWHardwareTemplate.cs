namespace QualaRix.Models
{
    /// <summary>
    /// The hardware template a logical device was made from; its Description names the device type.
    /// </summary>
    internal class PWHardwareTemplate
    {
        public string Description { get; set; }
    }
}
