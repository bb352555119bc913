/*
 * Builds the row template for the page's entry list. Each time the template is instantiated, it
 * fills a one-row grid of five equal columns with labels for an item's date, phone, debit, credit
 * and description, plus a green glyph. Every control binds to the cell's binding context, so the
 * item type must expose Date, Phone, Debit, Credit, Description and IsSaved.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAccount
{
    public partial class DisplayExcelPage : ContentPage
    {
        /// <summary>
        /// Static, so it reads no page state, and the returned template can be given to any list on
        /// the page.
        /// </summary>
        private static DataTemplate CreateEntryTemplate()
        {
            // The lambda runs once for each cell the list creates, so every row gets its own grid
            // and labels instead of sharing one set of views.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnSpacing = 2,
                    Margin = new Thickness(10, 0, 10, 0)
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Star columns split the row evenly. For a 400-unit row, the 20 units of margin
                // and four 2-unit gaps leave 372, about 74.4 per column.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var dateLabel = new Label
                {
                    Padding = new Thickness(0, 5, 0, 5),
                    TextColor = Color.Black,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // The binding passes Date through String.Format with App.TimeFormat, so that
                // format must contain a {0} placeholder.
                dateLabel.SetBinding(Label.TextProperty, new Binding("Date", stringFormat: App.TimeFormat));
                Grid.SetRow(dateLabel, 0);
                Grid.SetColumn(dateLabel, 0);
                grid.Children.Add(dateLabel);

                var phoneLabel = new Label
                {
                    Padding = new Thickness(0, 5, 0, 5),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center
                };
                phoneLabel.SetBinding(Label.TextProperty, new Binding("Phone"));
                Grid.SetRow(phoneLabel, 0);
                Grid.SetColumn(phoneLabel, 1);
                grid.Children.Add(phoneLabel);

                var debitLabel = new Label
                {
                    Padding = new Thickness(0, 5, 0, 5),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Color.Red
                };
                // Debit and Credit share App.AmtFormat, so editing that one format changes both
                // amount columns together. Colour alone tells them apart.
                debitLabel.SetBinding(Label.TextProperty, new Binding("Debit", stringFormat: App.AmtFormat));
                Grid.SetRow(debitLabel, 0);
                Grid.SetColumn(debitLabel, 2);
                grid.Children.Add(debitLabel);

                var creditLabel = new Label
                {
                    Padding = new Thickness(0, 5, 0, 5),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Color.Green
                };
                creditLabel.SetBinding(Label.TextProperty, new Binding("Credit", stringFormat: App.AmtFormat));
                Grid.SetRow(creditLabel, 0);
                Grid.SetColumn(creditLabel, 3);
                grid.Children.Add(creditLabel);

                var descriptionLabel = new Label
                {
                    Padding = new Thickness(0, 5, 0, 5),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                Grid.SetRow(descriptionLabel, 0);
                Grid.SetColumn(descriptionLabel, 4);
                grid.Children.Add(descriptionLabel);

                var savedImage = new Image
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Source = new FontImageSource
                    {
                        Glyph = "\uF00C",
                        Color = Color.Green,
                        FontFamily = "FA-S",
                        Size = 20
                    }
                };
                // The glyph is visible only while IsSaved is true. It updates live only if the
                // item raises property-change notifications.
                savedImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSaved"));
                Grid.SetRow(savedImage, 0);
                // This shares column 1 with the phone label. Because it is added later, it draws
                // on top of the phone number when visible.
                Grid.SetColumn(savedImage, 1);
                grid.Children.Add(savedImage);

                // Wrapping the grid in a ViewCell is what lets a list view use this template for
                // its rows.
                return new ViewCell { View = grid };
            });
        }
    }
}
