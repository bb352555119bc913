/*
 * SQLite table of name and detail text, keyed by auto-increment Id.
 */
using SQLite;

namespace SmartAccount.Models
{
    public class FTxtEnterd
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Detial { get; set; }
    }
}
