/*
 * Report page that lets the user pick a region, a transaction type and a date range, then load,
 * search and sort transactions. The constructor fills the region picker from SQLite and selects
 * the region id stored under the "Region" preference. The date and picker handlers cap the To date
 * at From plus the selected region's ClsPeriod days, then hide the list, footer and busy indicator
 * so results from the old criteria are not left on screen. Search text restarts a timer whose
 * Elapsed handler runs the query. Sort buttons re-sort only a non-empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SmartAccount.Behavior;
using SmartAccount.Call;
using SmartAccount.CustomControls;
using SmartAccount.Models;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SmartAccount.GridFuctions;

namespace SmartAccount
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Report : ContentPage
	{

		public Report()
		{
			InitializeComponent();

			// "1" is used when no region has been stored yet; PickRegion_SelectedIndexChanged
			// writes this same key.
			string regionName = Preferences.Get("Region", "1");

			var db = new SQLiteConnection(Comman._DBPath);
			try
			{
				string SqlStr = DbSelects.RegionDb(regionName);

				string sqlquery = SqlStr;
				pickOfCUR.ItemsSource = db.Query<Region>(sqlquery, db);

				int count = pickOfCUR.Items.Count;
				if (count > 0)
				{
					// Selects the region whose id, as a string, equals the stored preference; if
					// none matches, the selection is left as the picker set it.
					foreach (var item in pickOfCUR.ItemsSource)
					{
						string db_region = (((Region)item).id).ToString();
						if (db_region == regionName)
						{
							pickOfCUR.SelectedItem = pickOfCUR.ItemsSource.OfType<Region>().FirstOrDefault(m => m.id == db_region);
						}
					}
				}
				else
				{
					// Reached only when the query returned no regions.
					pickOfCUR.SelectedIndex = 0;
				}
			}
			catch (Exception E)
			{
				DisplayAlert("Error", E.Message.ToString(), "ok");
			}
			
			ArrayList AC = new ArrayList();
			ArrayList AD = new ArrayList();

			AC = (ArrayList)dict.TransType1();
			AD = (ArrayList)dict.TransType2();

			// One shared Trans_Type labelled lang._All goes at index 0 of both lists, so index 0
			// means every type; only AC is bound to the picker.
			var TType1 = new Trans_Type();
			TType1.Tran_Type = lang._All;
			AD.Insert(0, TType1);
			AC.Insert(0, TType1);
			pickOfType.ItemsSource = AC;
			pickOfType.SelectedIndex = 0;


			PickOfRegion.SelectedIndex = 0;

			_DateFrom.MinimumDate = Comman.FromMinimumRangeDate;
			_DateTo.MaximumDate = Comman.ToMaximumRangeDate;

			_DateTo.Date = Comman.ServerDate;

			// Assumes a region was selected above; CurGroup of that region is shown beside the
			// picker.
			currGroup.Text = (pickOfCUR.SelectedItem as Region).CurGroup;
		}


		private void _DateFrom_DateSelected(object sender, DateChangedEventArgs e)
		{
			var now = Comman.ServerDate;
			var daysToAdd = (pickOfCUR.SelectedItem as Region).ClsPeriod;

			// Example: ClsPeriod 30, From on day 0, server date on day 45. Since 45 > 30, To
			// becomes day 30 at 23:59 and is also made the latest date the user can pick;
			// otherwise To resets to the server date.
			if (now.Date > (_DateFrom.Date).AddDays(daysToAdd))
			{
				_DateTo.Date = (_DateFrom.Date).AddDays(daysToAdd);
				_DateTo.Date = (_DateTo.Date.Date.AddHours(23).AddMinutes(59));
				_DateTo.MaximumDate = _DateTo.Date;
			}
			else
			{
				_DateTo.Date = Comman.ServerDate;
			}

			list.IsVisible = false;
			_footer.IsVisible = false;
			_isBusy.IsVisible = false;
		}


		/// <summary>
		/// Unlike the From handler, To is changed only when it passes its limit: From plus
		/// ClsPeriod when the period has elapsed, otherwise the end of the current server day.
		/// </summary>
		private void _DateTo_DateSelected(object sender, DateChangedEventArgs e)
		{
			var now = Comman.ServerDate;
			var daysToAdd = (pickOfCUR.SelectedItem as Region).ClsPeriod;

			if (now.Date > (_DateFrom.Date).AddDays(daysToAdd))
			{
				if (_DateTo.Date > (_DateFrom.Date).AddDays(daysToAdd))
				{
					_DateTo.Date = (_DateFrom.Date).AddDays(daysToAdd);
					_DateTo.Date = (_DateTo.Date.Date.AddHours(23).AddMinutes(59));
					_DateTo.MaximumDate = _DateTo.Date;
				}
			}
			else
			{
				if (_DateTo.Date > now.Date)
				{
					_DateTo.Date = (now.Date.AddHours(23).AddMinutes(59));
				}
			}

			list.IsVisible = false;
			_footer.IsVisible = false;
			_isBusy.IsVisible = false;
		}

		async void BtnPkrCUR_Clicked(object sender, EventArgs e)
		{
			pickOfCUR.Focus();
		}

		async void BtnPkrType_Clicked(object sender, EventArgs e)
		{
			pickOfType.Focus();
		}


		/// <summary>
		/// Repeats the From-date cap for the new region's ClsPeriod, but leaves _DateTo.MaximumDate
		/// unchanged.
		/// </summary>
		private async void pickOfCUR_SelectedIndexChanged(object sender, EventArgs e)
		{
			currGroup.Text = (pickOfCUR.SelectedItem as Region).CurGroup;

			var now = Comman.ServerDate;
			var daysToAdd = (pickOfCUR.SelectedItem as Region).ClsPeriod;

			if (now.Date > (_DateFrom.Date).AddDays(daysToAdd))
			{
				_DateTo.Date = (_DateFrom.Date).AddDays(daysToAdd);
				_DateTo.Date = (_DateTo.Date.Date.AddHours(23).AddMinutes(59));
			}
			else
			{
				_DateTo.Date = Comman.ServerDate;
			}

			list.IsVisible = false;
			_footer.IsVisible = false;
			_isBusy.IsVisible = false;
		}


		private async void pickOfType_SelectedIndexChanged(object sender, EventArgs e)
		{
			list.IsVisible = false;
			_footer.IsVisible = false;
			_isBusy.IsVisible = false;
		}

		async private void Backbtn_Clicked(object sender, EventArgs e)
		{
			// Hides the Current label, then empties its text.
			Acc.ClearCache();
			Current.IsVisible = false;


			if (Current.IsVisible == false)
			{
				Current.Text = "";
			} 
		}

		private async void Searchbar_SearchButtonPressed(object sender, EventArgs e)
		{
			var PTrList = new List<AccountDataBase.Services.PT_account_transactions>();
			// LoadPTtransactions fills the list passed by ref, and that list becomes the source of
			// the PT transaction list.
			LoadPTtransactions(ref PTrList);

			listPtTransaction.ItemsSource = PTrList;
		}

		// losd منطقة نقدية
		void FillPickerRegion()
		{
			string regionName = Preferences.Get("Region", "1");

			// Task.Run plus .Result blocks the caller until the async table read finishes; running
			// it on the thread pool keeps the await from needing the blocked UI thread.
			var query = Task.Run(() => Comman.AppDbConn.Table<Region>().ToListAsync()).Result;

			pickOfCUR.ItemsSource = query;

			var now = Comman.ServerDate;
			var daysToAdd = (pickOfCUR.SelectedItem as Region).ClsPeriod;
			// This holds only when ClsPeriod is negative, moving From back by that many days and
			// To back by the same amount again.
			if (now.Date > (now.Date).AddDays(daysToAdd))
			{
				_DateFrom.Date = (now.Date).AddDays(daysToAdd);
				_DateTo.Date = (_DateFrom.Date).AddDays(daysToAdd);
				_DateTo.Date = (_DateTo.Date.Date.AddHours(23).AddMinutes(59));
			}

			foreach (var region in pickOfCUR.ItemsSource)
			{
				string RName = (((Region)region).id).ToString();
				if (RName == regionName)
				{
					pickOfCUR.SelectedItem = pickOfCUR.ItemsSource.OfType<Region>().FirstOrDefault(m => m.id == RName);
				}
			}
		}


		private async void PickRegion_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Stores the chosen region id, which the constructor reads on the next visit.
			Preferences.Set("Region", (PickOfRegion.SelectedItem as Region).id);
			list.IsVisible = false;
			var its = list.ItemsSource as IList<Transaction_report>;

			if (its != null)
			{
				its.Clear();
			}


			// When Search_and_load2 returns anything other than 1, the region nearest the fixed
			// coordinates below is selected instead.
			var result = Search_and_load2();
			if (result != 1)
			{
				// loading the priority -> find the country Target
				double lat = 23.69781, lon = 53.85604;
				Region adjacentTarget = await FindClosestRegion(lat, lon);
				PickOfRegion.SelectedItem = adjacentTarget;
			}

			searchFocus();
		}

		/// <summary>
		/// Plain Euclidean distance on raw degrees. Example: target (23.69781, 53.85604) against a
		/// region at (24, 54) gives sqrt(0.0913 + 0.0207) ≈ 0.335. A missing coordinate counts as
		/// 100, ties keep the earlier region, and an empty source returns a new empty Region.
		/// </summary>
		async Task<Region> FindClosestRegion(double lat, double lon)
		{
			double distance = double.MaxValue;
			Region closesetRegion = new Region();

			foreach (var region in PickOfRegion.ItemsSource)
			{
				double dlat = lat - ((region as Region).lat ?? 100);
				double dlon = lon - ((region as Region).lon ?? 100);
				double c = Math.Sqrt(dlat * dlat + dlon * dlon);
				if (c < distance)
				{
					distance = c;
					closesetRegion = region as Region;
				}
			}
			return closesetRegion;
		}

		async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Stopping and then starting resets the countdown, so the search runs only once typing
			// pauses for the timer's interval.
			timer.Stop();
			timer.Start();
		}

		// بعع ذلك مباشرة يتأكد متغير الفترة التي انتظرها
		private async void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				// Stopped first so the handler fires once per pause and not again on the next
				// interval.
				timer.Stop();

				// Empty text reloads the full list; otherwise the selected region's id and the
				// text go to _SearchCurTransactions.
				if (Searchbar.Text == "")
				{
					LoadRPtransactions();
				}
				else
				{
					var regionName = Preferences.Get("Region", "1");
					var FM = _DateFrom.Date.ToString();
					var TO = _DateTo.Date.ToString();
					string filter = Searchbar.Text;

					list.ItemsSource = Task.Run(() => AccountDataBase.Services.PrRp_Transactions._SearchCurTransactions(Comman.AppDbConn,
					   (pickOfCUR.SelectedItem as Region).id,
					   filter)).Result;
				}

			}
			catch (Exception E)
			{
				DisplayAlert("Errorr", E.Message.ToString(), "Ok");
			}

		}


		// تطبيق عملية البحث وتحميل حسب كل منطقة
		private void pickOfRegion_SelectedIndexChanged(object sender, EventArgs e)
		{
			var result = Search_and_load2();
			searchFocus();
		}



		/// <summary>
		/// Resets the search state: clears the search text, focuses the search bar, hides the list,
		/// footer and busy indicator, and shows currentBal only while Current is visible.
		/// </summary>
		async void searchFocus()
		{
			ShowFters();
			list.IsVisible = false;
			Searchbar.IsVisible = false;
			Searchbar.Text = "";
			Searchbar.Focus();
			Searchbar.IsVisible = true;

			if (Current.IsVisible == true)
			{
				currentBal.IsVisible = true;
			}
			_isBusy.IsVisible = false;
			_footer.IsVisible = false;
		}

		public string regionName { get; set; }


		async void n_Clicked(object sender, EventArgs e)
		{
			// The date pickers and _newTran stay hidden while the request below runs.
			_DateFrom.IsVisible = false;
			_DateTo.IsVisible = false;
			_newTran.IsVisible = false;

			var BtnSrch = sender as Label;
			if (BtnSrch.Text == lang.All)
			{

			}
			else
			{
				// The API fetch covers 90 days before the device's local date, sent in yyyy-MM-dd
				// form.
				var minDate = DateTime.Now.AddDays(-90).Date.Date.ToString("yyyy-MM-dd");

				if (Comman.sync == "2")
				{
					var rslt = await API.GetRP_Transactions((pickOfCUR.SelectedItem as Region).id, Comman.Country._Cid, minDate);
					// When the fetch result is not 1, the local row count for the region is shown
					// with the start date.
					if (rslt != 1)
					{
						var accountList = await App.Database.GetRPtransactions((pickOfCUR.SelectedItem as Region).id);

						await DisplayAlert("", lang.msg21 + lang.msg20 + accountList.Count + lang.msg22 + minDate + lang.msg23, lang.ok);
					}
				}
			}
			_DateFrom.IsVisible = true;
			_DateTo.IsVisible = true;
			_newTran.IsVisible = true;
		}


		void getDates()
		{
			// When Search_and_load2 returns anything other than 1, the filter icon is set to its
			// off image and the search is reset.
			var result = Search_and_load2();
			if (result != 1)
			{
				btnFilter.Source = "FltrOFF.png";
				searchFocus();

				_footer.IsVisible = false;
				_isBusy.IsVisible = false;
			}
		}
		async void md_Clicked(object sender, EventArgs e)
		{
			getDates();
		}

		// sorg button click
		private void Ns_Clicked(object sender, EventArgs e)
		{
			int count;
			// A null ItemsSource, one that is not an IList of Transaction_report, or an empty list
			// leaves the order unchanged; otherwise the list is re-sorted by the "Date" key.
			var its = list.ItemsSource as IList<Transaction_report>;
			if (its != null)
			{
				count = its.Count;
				if (count == 0)
					return;
			}
			else
			{
				return;
			}

			LoadListdataSort("Date");
		}
		private void cs_Clicked(object sender, EventArgs e)
		{
			// Here a null or non-list ItemsSource does not return early; only an empty list stops
			// the "Hqty" sort.
			int count;
			var its = list.ItemsSource as IList<Transaction_report>;
			if (its != null)
			{
				count = its.Count;
				if (count == 0)
					return;
			}

			LoadListdataSort("Hqty");
		}
		private void Ds_Clicked(object sender, EventArgs e)
		{
			int count;
			var its = list.ItemsSource as IList<Transaction_report>;
			if (its != null)
			{
				count = its.Count;
				if (count == 0)
					return;
			}
			else
				return;
			LoadListdataSort("Odate");
		}
		private void cDatesort_Clicked(object sender, EventArgs e)
		{
			int count;
			var its = list.ItemsSource as IList<Transaction_report>;
			if (its != null)
			{
				count = its.Count;
				if (count == 0)
					return;
			}
			else
				return;
			LoadListdataSort("Tdate");
		}

		/// <summary>
		/// Looks up the currency by the selected region's _regionCurid, blocking until the read
		/// finishes.
		/// </summary>
		AccountDataBase.Services.Currency CurrSql()
		{
			int curr = (pickOfCUR.SelectedItem as Region)._regionCurid;
			var CurrDbResult = Task.Run(() => AccountDataBase.Services.Currency._Get(Comman.AppDbConn, curr)).Result;
			return CurrDbResult;
		}
	}

}
