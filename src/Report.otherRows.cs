/*
 * Sets up a report page that offers one localized report choice and, on iOS, rearranges its layout
 * on each layout pass. The constructor reads the stored user list and fills the report picker. The
 * layout override first runs the base layout, then hides ShadowRoot and sets panel orientation,
 * widths and the scroll box height from the page width and the device display.
 */
using System;
using System.Collections.Generic;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Linq;
using static SmartAccount.ClassLibrary2.clsReport;
using iTxtColor = iTextSharp.text.BaseColor;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAccount.Resources;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Extensions;
using SmartAccount.Classes;
using Xamarin.Essentials;

namespace SmartAccount
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Report : ContentPage
	{
		public Report ()
		{
			InitializeComponent ();
			// The stored list defaults to an empty list, so FirstOrDefault yields null when no
			// user is selected, and the next line replaces that null with a new UserList.
			var ulist = ((List<UserList>)App.me.GetValue("UserList",new List<UserList>()) ).FirstOrDefault(a=>a.IsSelected);
          
            ulist = ulist ?? new UserList();
			// The picker gets exactly one entry, code TR105 with TranID 1.
			ReportCode.ItemsSource = new List<ReportGenerator>() { new ReportGenerator { Code = "TR105", TranID = 1, Name = L10n.Localize("DayBook", "Transaction Register") } };
		}

        /// <summary>
        /// Any exception in the iOS adjustments is caught and dropped, which leaves the base layout
        /// as it stands.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
            if (Device.RuntimePlatform == Device.iOS)
            {
                try
                {
                  
                    ShadowRoot.IsVisible = false;
                    if (ShadowRoot.IsVisible && CDate.IsVisible)
                        CDate.IsVisible = false;
                    // A positive width lays p1 out horizontally and gives p2 half the width, e.g.
                    // 400 gives 200; a width of zero or less stacks p1 vertically.
                    if (width > 0)
                    {
                        p2.WidthRequest = width / 2;
                        p1.Orientation = StackOrientation.Horizontal;
                    }
                    else
                    {
                        p1.Orientation = StackOrientation.Vertical;
                    }
                    // The scroll box height follows the main display height, converted from pixels
                    // to layout units: half of it when ShadowRoot shows, else the full height
                    // plus 10.
                    if(ShadowRoot.IsVisible )
                    BoxScrolling.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density / 2 ;
                    else
                        BoxScrolling.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density + 10;
                    
                }
                catch (Exception)
                {
                }
            }
        }

    }
}
