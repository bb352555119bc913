/*
 * Hooks an Entry's TextChanged while attached and recolours its text each time: red when the text
 * fails the pattern, the default colour otherwise.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace SmartAccount.Behavior
{
    /// <summary>
    /// Shows an e-mail entry's text in red while it is not a valid address.
    /// </summary>
    public class EmailValidatorBehavior : Behavior<Entry>
    {
        const string EmailPattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private static void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            // Null or empty text counts as valid, so clearing the entry restores the default
            // colour.
            bool valid = string.IsNullOrEmpty(args.NewTextValue) || Regex.IsMatch(args.NewTextValue, EmailPattern);
            ((Entry)sender).TextColor = valid ? Color.Default : Color.Red;
        }
    }
}
