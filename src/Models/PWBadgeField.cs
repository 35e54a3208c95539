/*
 * Declares the badge field type codes as a nested enum whose members take implicit values in
 * declared order, from PWDate = 0 to PWForeign = 12.
 */
namespace QualaRix.Models
{
    internal class PWBadgeField
    {
        // drBadgeField table in ProWatch DB
        public enum pwFieldType
        {
            PWDate,
            PWResource,
            PWText,
            PWDateTime,
            PWDropDown,
            PWBlob,
            PWBoolean,
            PWShort,
            PWTime,
            PWAutoInc,
            PWInteger,
            PWMoney,
            PWForeign
        };
    }
}
