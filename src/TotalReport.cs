/*
 * Builds in code the row cell that shows one account in a list on the TotalReport page.
 * LoadDataTemplate lays out a one-row, three-column grid holding a date label, a balance label and
 * a user label, and wraps it in a ViewCell. Each label binds to a property path on the row's item,
 * so the cell gets its values from whatever BindingContext the list assigns to it.
 */
#pragma warning disable 1591

namespace SmartAccount {
    
    
    /// <summary>
    /// TotalReport
    /// </summary>
    public partial class TotalReport : global::Xamarin.Forms.ContentPage {
        
        private sealed partial class AccountTemplate {
            
            /// <summary>
            /// Each call builds a new grid, labels and bindings, so every cell it creates gets its
            /// own views. The result is returned typed as object.
            /// </summary>
            internal object LoadDataTemplate() {
                global::Xamarin.Forms.Grid grid = new global::Xamarin.Forms.Grid();
                grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new global::Xamarin.Forms.GridLength(40) });
                // The star weights .7, .7 and 1 add up to 2.4, so the date and balance columns
                // each get about 29% of the width and the user column about 42%.
                grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new global::Xamarin.Forms.GridLength(.7, global::Xamarin.Forms.GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new global::Xamarin.Forms.GridLength(.7, global::Xamarin.Forms.GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Star) });

                global::Xamarin.Forms.Label dateLabel = new global::Xamarin.Forms.Label {
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                    HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start,
                    TextColor = global::Xamarin.Forms.Color.Black
                };
                global::Xamarin.Forms.Grid.SetRow(dateLabel, 0);
                global::Xamarin.Forms.Grid.SetColumn(dateLabel, 0);
                // The bound path is resolved on each row's own item, and the date keeps the fixed
                // black color set above.
                dateLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("LastDate"));
                grid.Children.Add(dateLabel);

                global::Xamarin.Forms.Label balanceLabel = new global::Xamarin.Forms.Label {
                    // The flow direction comes from the static _GetDirectionD value rather than
                    // the page, and the text is centred across the whole middle column.
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                    FlowDirection = global::SmartAccount.Call.GetDirection._GetDirectionD,
                    HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                    HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Fill
                };
                global::Xamarin.Forms.Grid.SetRow(balanceLabel, 0);
                global::Xamarin.Forms.Grid.SetColumn(balanceLabel, 1);
                // Only this label takes its color from the item, through LabelColor. The other two
                // labels stay black.
                balanceLabel.SetBinding(global::Xamarin.Forms.Label.TextColorProperty, new global::Xamarin.Forms.Binding("LabelColor"));
                // AccBalance is formatted with App.AmtFormat as the binding's string format before
                // it is shown.
                balanceLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("AccBalance", stringFormat: global::SmartAccount.App.AmtFormat));
                grid.Children.Add(balanceLabel);

                global::Xamarin.Forms.Label userLabel = new global::Xamarin.Forms.Label {
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                    HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End,
                    TextColor = global::Xamarin.Forms.Color.Black
                };
                global::Xamarin.Forms.Grid.SetRow(userLabel, 0);
                global::Xamarin.Forms.Grid.SetColumn(userLabel, 2);
                // The dotted path goes through the item's User property to its Name.
                userLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("User.Name"));
                grid.Children.Add(userLabel);

                // StyleId "acc" tags the cell, and the grid becomes its only content.
                global::Xamarin.Forms.ViewCell cell = new global::Xamarin.Forms.ViewCell {
                    StyleId = "acc",
                    View = grid
                };
                return cell;
            }
        }
    }
}
