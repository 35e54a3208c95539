/*
 * Plain data holder for one audit record: table, column, time, operation code, up to three keys,
 * and before and after images, with no behaviour.
 */
using System;

namespace QualaRix.Models
{
    internal class PWAuditLog
    {
        public string tableName { get; set; }
        public string columnName { get; set; }
        public DateTime auditTime { get; set; }
        public int operation { get; set; }
        public string atchid { get; set; }
        public string key1 { get; set; }
        public string key2 { get; set; }
        public string key3 { get; set; }
        public string beforeImage { get; set; }
        public string afterImage { get; set; }
    }
}
