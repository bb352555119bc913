/*
 * Unpersisted holder: a type object, amount as text, a radio flag, a date and a note.
 */
using System;
using Xamarin.Forms;

namespace SmartAccount.Models
{
    public class Trprocess
    {
        public  object TrTaype { get; set; }
        public string _Amnt { get; set; }
        public bool radio { get; set; }
        public DateTime _TranDate { get; set; }
        public string _Note { get; set; }
        /// <summary>
        /// pType is a field, not a property, so Xamarin.Forms bindings cannot reach it.
        /// </summary>
        public int pType;
    }
}
