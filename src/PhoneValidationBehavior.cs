using System.Linq;
using Xamarin.Forms;

namespace SmartAccount
{
    /// <summary>
    /// Keeps phone entries to digits only.
    /// </summary>
    public class PhoneValidationBehavior : Behavior<Entry>
    {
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
            // Empty or whitespace text is left as is.
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                // Only the last character is dropped, so pasted text with a non-digit earlier
                // keeps being trimmed as the handler re-runs on each change.
                bool result = args.NewTextValue.ToCharArray().All(x => char.IsDigit(x));
                ((Entry)sender).Text = result ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
        }
    }
}
