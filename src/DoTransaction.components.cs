/*
 * Connects a Xamarin.Forms page's markup to its fields and builds the row layout for a list of
 * transactions. __InitComponentRuntime first loads the XAML onto the page, then looks up each
 * named element and stores it in a field of the partial class, so page code that reads those
 * fields depends on this method having run. CreateTransactionCell is static and uses no page
 * state: each call returns a new ViewCell whose labels bind by property name to the object set as
 * the row's binding context.
 */
namespace SmartAccount {
    
    
    public partial class DoTransaction : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// The order inside this method matters: the element tree must exist before any name can be
        /// looked up.
        /// </summary>
        private void __InitComponentRuntime() {
            // LoadFromXaml builds the page's element tree from its markup and registers each
            // x:Name in the page's name scope. The FindByName calls below search that scope, so
            // this call has to stay first.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(DoTransaction));
            // FindByName casts the element it finds to the type argument, so each type here must
            // match the element declared in the markup. "This" names the page's root element, so
            // this field refers to the page itself.
            this.This = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentPage>(((global::Xamarin.Forms.Element)(this)), "This");
            this.DeleteAcc = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(((global::Xamarin.Forms.Element)(this)), "DeleteAcc");
            this.Editacc = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(((global::Xamarin.Forms.Element)(this)), "Editacc");
            this.Lock0 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(((global::Xamarin.Forms.Element)(this)), "Lock0");
            this._TrBal = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(((global::Xamarin.Forms.Element)(this)), "_TrBal");
            this.MBack = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(((global::Xamarin.Forms.Element)(this)), "MBack");
            this.AnAccount = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(((global::Xamarin.Forms.Element)(this)), "AnAccount");
            this._Name = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(((global::Xamarin.Forms.Element)(this)), "_Name");
            this.Lock1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(((global::Xamarin.Forms.Element)(this)), "Lock1");
            this.currbal = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(((global::Xamarin.Forms.Element)(this)), "currbal");
            this.lblBalance = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(((global::Xamarin.Forms.Element)(this)), "lblBalance");
            this.fstanding = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Frame>(((global::Xamarin.Forms.Element)(this)), "fstanding");
            // btnTr and btnAdd are the app's own MyButton control from
            // SmartAccount.CustomControls, so their markup elements must be of that type rather
            // than a plain Button.
            this.btnTr = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::SmartAccount.CustomControls.MyButton>(((global::Xamarin.Forms.Element)(this)), "btnTr");
            this.btnAdd = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::SmartAccount.CustomControls.MyButton>(((global::Xamarin.Forms.Element)(this)), "btnAdd");
            this._newTran = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Frame>(((global::Xamarin.Forms.Element)(this)), "_newTran");
            this.Datesort = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(((global::Xamarin.Forms.Element)(this)), "Datesort");
            this.lbl1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(((global::Xamarin.Forms.Element)(this)), "lbl1");
            this.Csort = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(((global::Xamarin.Forms.Element)(this)), "Csort");
            this.lbl2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(((global::Xamarin.Forms.Element)(this)), "lbl2");
            this.Dsort = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(((global::Xamarin.Forms.Element)(this)), "Dsort");
            this.lbl3 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(((global::Xamarin.Forms.Element)(this)), "lbl3");
            this.lbl4 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(((global::Xamarin.Forms.Element)(this)), "lbl4");
            this._isBusy = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ActivityIndicator>(((global::Xamarin.Forms.Element)(this)), "_isBusy");
            this.list = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(((global::Xamarin.Forms.Element)(this)), "list");
            this._footer = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(((global::Xamarin.Forms.Element)(this)), "_footer");
            this._callP = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(((global::Xamarin.Forms.Element)(this)), "_callP");
            this._callW = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(((global::Xamarin.Forms.Element)(this)), "_callW");
            this._Pdf = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(((global::Xamarin.Forms.Element)(this)), "_Pdf");
            this.ExcelFile = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(((global::Xamarin.Forms.Element)(this)), "ExcelFile");
            this.Question = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(((global::Xamarin.Forms.Element)(this)), "Question");
            this.SMS = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(((global::Xamarin.Forms.Element)(this)), "SMS");
            this.Home = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(((global::Xamarin.Forms.Element)(this)), "Home");
        }
        
        /// <summary>
        /// Builds the list row for one transaction: note, credit, debit, date and an edit icon.
        /// </summary>
        internal static global::Xamarin.Forms.ViewCell CreateTransactionCell() {
            // ColumnSpacing of 2 puts 2 units between neighbouring columns, so the five columns
            // use 8 units of the row width for gaps.
            var grid = new global::Xamarin.Forms.Grid { ColumnSpacing = 2 };
            // An Auto row takes the height of its tallest child, so a label that wraps onto
            // several lines makes the whole row taller.
            grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Auto });
            // Columns 0 to 3 hold the note, credit, debit and date. These four Star columns split
            // the width left after spacing and the Auto column equally. For example, in a 333-unit
            // row: 333 − 8 spacing − 25 for the edit image = 300, so each text column gets 75.
            grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Star });
            grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Star });
            grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Star });
            grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Star });
            // The Auto column takes its width from its content, the edit image with WidthRequest
            // 25.
            grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Auto });
            
            var dateLabel = new global::Xamarin.Forms.Label {
                TextColor = global::Xamarin.Forms.Color.Black,
                HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End
            };
            // Binds to the row object's TranDate property. The binding passes the value through
            // String.Format with App.TimeFormat, so that format string needs a {0} placeholder for
            // the value to appear.
            dateLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("TranDate", stringFormat: App.TimeFormat));
            global::Xamarin.Forms.Grid.SetRow(dateLabel, 0);
            // The date goes in column 3, the last text column. Grid.SetColumn decides position,
            // not the order of Children.Add, so the labels can be added in any order without
            // moving them.
            global::Xamarin.Forms.Grid.SetColumn(dateLabel, 3);
            grid.Children.Add(dateLabel);
            
            var creditLabel = new global::Xamarin.Forms.Label {
                TextColor = global::Xamarin.Forms.Color.Green,
                HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand
            };
            // Credit and debit both use App.AmtFormat, so changing that format changes both
            // columns. Only the colour tells them apart: green for credit, red for debit.
            creditLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Credit", stringFormat: App.AmtFormat));
            global::Xamarin.Forms.Grid.SetRow(creditLabel, 0);
            global::Xamarin.Forms.Grid.SetColumn(creditLabel, 1);
            grid.Children.Add(creditLabel);
            
            var debitLabel = new global::Xamarin.Forms.Label {
                TextColor = global::Xamarin.Forms.Color.Red,
                HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand
            };
            debitLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Debit", stringFormat: App.AmtFormat));
            global::Xamarin.Forms.Grid.SetRow(debitLabel, 0);
            global::Xamarin.Forms.Grid.SetColumn(debitLabel, 2);
            grid.Children.Add(debitLabel);
            
            var noteLabel = new global::Xamarin.Forms.Label {
                TextColor = global::Xamarin.Forms.Color.Black,
                HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand
            };
            // Note has no string format, so its value is shown through the binding's default
            // conversion to text.
            noteLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Note"));
            global::Xamarin.Forms.Grid.SetRow(noteLabel, 0);
            global::Xamarin.Forms.Grid.SetColumn(noteLabel, 0);
            grid.Children.Add(noteLabel);
            
            // StyleId carries the same "_EditTran" name that is registered in the cell's name
            // scope below.
            var editImage = new global::Xamarin.Forms.Image {
                Source = global::Xamarin.Forms.ImageSource.FromFile("Edit.png"),
                WidthRequest = 25,
                HeightRequest = 30,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End,
                StyleId = "_EditTran"
            };
            global::Xamarin.Forms.Grid.SetRow(editImage, 0);
            global::Xamarin.Forms.Grid.SetColumn(editImage, 4);
            grid.Children.Add(editImage);
            
            // The grid becomes the cell's entire view; the cell adds no other content.
            var cell = new global::Xamarin.Forms.ViewCell { View = grid };
            var nameScope = new global::Xamarin.Forms.Internals.NameScope();
            // Each cell gets its own name scope, so every row can register the same name
            // "_EditTran" without clashing with other rows or with names in the page. Code holding
            // a cell can then find that row's edit image through the cell's scope.
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(cell, nameScope);
            ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("_EditTran", editImage);
            // Every call builds a new cell, grid, labels and image, so no view is shared between
            // rows.
            return cell;
        }
    }
}
