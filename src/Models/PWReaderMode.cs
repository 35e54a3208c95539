namespace QualaRix.Models
{
    /// <summary>
    /// Reader mode codes, from TE_READER_MODE_LOCKED on.
    /// </summary>
    internal enum PWReaderMode
    {
        Locked,
        Unlocked,
        FacilityCode,
        CardOnly,
        PinOnly,
        CardAndPin,
        CardOrPin
    }
}
