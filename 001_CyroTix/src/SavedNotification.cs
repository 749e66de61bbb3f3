/*
 * SQLite table model for a stored notification with its date, subject, sender, text, a read marker
 * and a creation time.
 */
using System;
using SQLite;

namespace CyroTix
{
    public class SavedNotification
    {
        public SavedNotification()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public DateTime Data { get; set; }
        public string Assunto { get; set; }
        public string Remetente { get; set; }
        public string Texto { get; set; }
        /// <summary>
        /// Lido is stored as text, not as a boolean column.
        /// </summary>
        public string Lido { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
