/*
 * SQLite table model for a stored contact entry: name, email, number, a Type string, the integer
 * IdContact, a CR string and a creation time.
 */
using System;
using SQLite;

namespace CyroTix
{
    public class FilteredContact
    {
        public FilteredContact()
        {
        }

        /// <summary>
        /// SQLite assigns this on insert; it is separate from IdContact.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Nome { get; set; }
        public string Email { get; set; }
        public string Numero { get; set; }
        public string Type { get; set; }
        public int IdContact { get; set; }

        public string CR { get; set; }

        public DateTime CreatedOn { get; set; }
    }
}
