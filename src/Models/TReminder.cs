/*
 * Reminder with state, date, note and account name. Id is not auto-incremented, so each insert
 * needs a distinct Id from the caller.
 */
using SQLite;
using System;

namespace SmartAccount.Models
{
    public class TReminder
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int state { get; set; }
        public DateTime Date { get; set; }
        public string Note { get; set; }
        public string AccName { get; set; }
    }
}
