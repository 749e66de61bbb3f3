/*
 * SQLite table model holding one integer GetsNotif under an auto-assigned ID.
 */
using SQLite;

namespace CyroTix
{
    public class GetsNotifCache
    {
        public GetsNotifCache()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int GetsNotif { get; set; }

    }
}
