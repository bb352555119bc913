/*
 * Keeps an attached Entry to digits only: the behavior subscribes to TextChanged on attach,
 * unsubscribes on detach, and the handler writes back the text with non-digits stripped.
 */
using System.Linq;
using Xamarin.Forms;

namespace SmartAccount
{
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
            // Blank text is left alone, and all-digit text is assigned unchanged.
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                // Non-digit characters are removed wherever they appear, keeping every digit.
                bool result = args.NewTextValue.ToCharArray().All(x => char.IsDigit(x));
                ((Entry)sender).Text = result ? args.NewTextValue : new string(args.NewTextValue.Where(x => char.IsDigit(x)).ToArray());
            }
        }
    }
}
