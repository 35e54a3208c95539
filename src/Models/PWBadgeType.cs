namespace QualaRix.Models
{
    /// <summary>
    /// Look it up by BadgeTypeID, which matches PWBadge.BadgeType, to get the Description that is
    /// shown.
    /// </summary>
    internal class PWBadgeType
    {
        public string BadgeTypeID { get; set; }
        /// <summary>
        /// Badge type name.
        /// </summary>
        public string Description { get; set; }
    }
}
