/*
 * SQLite table model holding one integer Version under an auto-assigned ID.
 */
using System;
using SQLite;

namespace CyroTix
{
    public class VersionCache
    {
        public VersionCache()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int Version { get; set; }

    }
}
