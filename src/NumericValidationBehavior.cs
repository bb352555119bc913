/*
 * Reformats an Entry's text as a grouped number while the user types: the behavior hooks
 * TextChanged on attach, unhooks it on detach, and the handler writes the result back to Text.
 * When Settings.Cent is "1", text with a '.' is kept as typed so cents can be entered; otherwise
 * every accepted value is regrouped as a whole number. Any parse or format exception is swallowed,
 * leaving the text as it is.
 */
using SmartAccount.Setting;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class NumericValidationBehavior : Behavior<Entry>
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

        /// <summary>
        /// Writing Text raises TextChanged again, so this handler also runs on its own output.
        /// </summary>
        private static void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            try
            {
                if (Settings.Cent == "1")
                {
                    if (!string.IsNullOrWhiteSpace(args.NewTextValue))
                    {                        
                        // A leading comma empties the Entry.
                        if (args.NewTextValue[0] == ',')
                        {
                            ((Entry)sender).Text = string.Empty;
                        }                            

                        // Only the part after the first '.' is checked; a non-digit there drops
                        // the last character, e.g. "12.3a" becomes "12.3".
                        if (args.NewTextValue.Contains(".") && !string.IsNullOrWhiteSpace(args.NewTextValue.Substring(args.NewTextValue.IndexOf(".") + 1)))
                        {
                            if (!args.NewTextValue.Substring(args.NewTextValue.IndexOf(".") + 1).ToCharArray().All(x => Char.IsDigit(x)))
                            {
                                ((Entry)sender).Text = args.NewTextValue.Remove(args.NewTextValue.Length - 1);
                                return;
                            }
                        }
                        
                        bool result = args.NewTextValue.ToCharArray().All(x => Char.IsDigit(x) || x.Equals('.') || x.Equals(','));

                        // Without a '.', valid text such as "12345" is regrouped to "12,345" where
                        // ',' is the culture's group separator; "#,#" turns 0 into an empty
                        // string.
                        if (!args.NewTextValue.Contains("."))                        
                            ((Entry)sender).Text = result ? string.Format("{0:#,#}", Convert.ToDecimal(args.NewTextValue)) : new string(args.NewTextValue.Where(x => Char.IsDigit(x) || x.Equals('.') || x.Equals(',')).ToArray());
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(args.NewTextValue))
                    {
                        if (args.NewTextValue[0] == ',')
                        {
                            ((Entry)sender).Text = string.Empty;
                        }

                        // This format has no decimal places, so a fraction is rounded off:
                        // "1234.7" is shown as "1,235".
                        bool result = args.NewTextValue.ToCharArray().All(x => Char.IsDigit(x) || x.Equals('.') || x.Equals(','));
                        ((Entry)sender).Text = result ? string.Format("{0:#,#}", Convert.ToDecimal(args.NewTextValue)) : new string(args.NewTextValue.Where(x => Char.IsDigit(x) || x.Equals('.') || x.Equals(',')).ToArray());
                    }
                }                
            }
            catch
            {

            }
        }
    }
}
