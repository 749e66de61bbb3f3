/*
 * SQLite table model linking a stored agenda item by its integer ItemID to a date kept as text,
 * with a creation time.
 */
using System;
using SQLite;

namespace CyroTix
{
    public class SavedAgendaItem
    {
        public SavedAgendaItem()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        /// <summary>
        /// Date is a string, so SQL comparisons on it are text comparisons, not date comparisons.
        /// </summary>
        public string Date { get; set; }
        public int ItemID { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
