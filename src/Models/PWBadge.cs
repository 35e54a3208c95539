using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace QualaRix.Models
{
    /// <summary>
    /// Maps to the c_drBadge table in the ProWatch database.
    /// </summary>
    internal class PWBadge
    {
        /// <summary>
        /// The ID of the badge. Also used in the credential management options.
        /// The unique ID of this cardholder.
        /// </summary>
        public string BadgeID { get; set; }
        /// <summary>
        /// The last name of the cardholder.
        /// </summary>
        public string LastName { get; set; }
        /// <summary>
        /// The first name of the cardholder.
        /// </summary>
        public string FirstName { get; set; }
        /// <summary>
        /// The date the badge was issued.
        /// </summary>
        public DateTime IssueDate { get; set; }
        /// <summary>
        /// The last day the badge is valid.
        /// </summary>
        public DateTime ExpireDate { get; set; }
        /// <summary>
        /// The badge type string ID (c_drBadgeType).
        /// </summary>
        [JsonConverter(typeof(BadgeTypeConverter))] // Can be a string or a PWBadgeType object
        public string BadgeType { get; set; } // was Badge_Type - could be string or PWBadgeType
        /// <summary>
        /// Custom badge field values. This is stored in the database as several values that must be combined.
        /// Configure this to be able to get the values for specific custom badge fields by name.
        /// </summary>
        [JsonConverter(typeof(CustomBadgeFieldsConverter))]
        public Dictionary<string, string> CustomBadgeFields { get; set; }
    }
}
