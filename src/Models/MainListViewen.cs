/*
 * Builds an in-memory help guide as an ObservableCollection of titled sections. Each section holds
 * a FormattedString of styled spans. A list shows at most one section's body expanded at a time.
 * The constructor fills Items once with twelve sections, and all of them start hidden.
 * ShoworHiddenItems takes the tapped section and compares it with _oldItem, the section passed on
 * the previous call, to decide whether to toggle that same section or to collapse the old one and
 * expand the new one. Every visibility change then goes through UpDateItems, which takes the
 * section out of Items and puts it back at the same index.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace SmartAccount.Models
{
    /// <summary>
    /// Holds both the help text and the expand/collapse state. That state is split between _oldItem
    /// and each section's IsVisible, so the same instance has to serve both the collection a view
    /// binds to and the calls that toggle sections, or the two drift apart.
    /// </summary>
    public class MainListViewen
    {
        /// <summary>
        /// The section passed on the most recent ShoworHiddenItems call, or null before the first
        /// call. It marks the one section that may currently be expanded. It is only reassigned by
        /// ShoworHiddenItems and must remain an element of Items, because UpDateItems looks it up
        /// there by index.
        /// </summary>
        Item _oldItem;
        /// <summary>
        /// The sections bound for display, in fixed order. The setter is public. If the collection
        /// is replaced after a section was tapped, _oldItem no longer belongs to it, and the next
        /// tap on a different section makes UpDateItems call Insert with index -1, which throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public ObservableCollection<Item> Items { get; set; }
        /// <summary>
        /// Creates all twelve sections in display order using collection and object initializers.
        /// The order written here is the order the list shows, because nothing later sorts Items.
        /// UpDateItems reinserts at the original index, so toggling never reorders them either.
        /// </summary>
        public MainListViewen()
        {
            //About
            Items = new ObservableCollection<Item>
            {
                    new Item
                    {
                        // Every section below is created with IsVisible = false, so the list opens
                        // fully collapsed. On the first call ShoworHiddenItems sees _oldItem as
                        // null and takes its else branch. Titles are stored exactly as written,
                        // including the leading and trailing spaces some of them carry, so any
                        // code matching a section by Title must use the same spacing.
                        Title = "Introduction",
                        IsVisible = false,
                        text = new FormattedString
                        {
                            Spans =
                            {
                                new Span{
                                    // Spans in a FormattedString are drawn back to back with no
                                    // separator. That is why each heading span ends in \n, which
                                    // pushes its body onto the next line, and why each body ends
                                    // in \n so the next heading starts a fresh line. Headings are
                                    // marked as bold, underlined and blue. Body spans set none of
                                    // these and so use the hosting label's defaults.
                                    Text = "Smart Accountant 3 Android & 1.0.10 IOS :\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{
                                    Text=" Ease And security to manage your accounts " +
                                    "where you are able to:"+"\n"+
                                    "1-Follow credit and debit balance."+"\n"+
                                    "2-Show total reports within a specified period."+"\n"+
                                    "3- Transfer between accounts."+"\n"+
                                    "4- A reminder of maturity date of debts."+"\n"+
                                    "5- . A Fund to manage incomes and cash out "+"\n"+
                                    "6- Distribute accounts and transactions to classifications."+"\n"+
                                    "7- Share accounts  and balance via SMS, email," +
                                    " and the other available means. "+"\n"+
                                    "8- Secure and restore  data."+"\n"
                                },
                                new Span{
                                    Text="Purpose of Application:"+"\n", FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{
                                    Text="1.Manage personal and family expenses."+"\n"+
                                    "2.Manage personal debts and accounts."+"\n"+
                                    "3.  Manage business transactions."+"\n"

                                },
                                new Span{
                                    Text=" Targeted:"+"\n", FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{
                                    Text="1.Treasurers."+"\n"+
                                    "2.  Emigrants’ Agents."+"\n"+
                                    "3.Representatives of companies and distributors."+"\n"+
                                    "4.Contractors and entrepreneurs."+"\n"+
                                    "5.Merchants and Professionals."+"\n"+
                                    "6.All individuals of different levels and business."+"\n"
                                }
                            }
                        }
               
                    },

            //Policy
            new Item
                    {
                        Title = " Privacy Policy ",
                        IsVisible = false,
                        text = new FormattedString
                        {
                            Spans =
                            {
                                new Span{
                                    // A single span that sets no font attributes, colour or size,
                                    // so the whole privacy section is shown in the label's default
                                    // style. The embedded \n splits it into two lines.
                                    Text=" Require access to the storage memory to manage the application data as a backup copy and recovery process.\nWe are careful not to violate privacy."},
                            }
                        }
                    },

                    //about
            new Item
                    {
                        Title = " Sign in",
                        IsVisible = false,
                        text = new FormattedString
                        {
                            Spans =
                            {
                                new Span{
                                    // Four heading/body pairs follow: first login, login, change
                                    // password and forgot password. Each heading repeats the same
                                    // bold, underlined, blue styling and ends in \n. The last body
                                    // span has no trailing newline, because it ends the section.
                                    Text=" Login for the first time:\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{Text="First login will require you to enter the following data:"+"\n"+
                                "-   Personal Email (in case you forget the password, the application will send your current password to it) "+"\n"+
                                "- Write a new password. \n- confirm the new password."+"\n",


                                },
                                new Span{
                                    Text=" Login:\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{
                                    Text=" Like many applications and programs, Smart Account has a security password to opens the application. "+"\n",
                                },
                                new Span{
                                    Text=" Change Password :\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{
                                    Text="The password is changed from the login screen by pressing #Change password button. Then the application will open a screen that requests the previous password and enter the new password and confirm the new one.\n",
                                },
                                new Span{
                                    Text=" Forgot Password :\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{
                                    Text=" If you forget the password click  #Forget password button in the login screen and the application will send the current password to your email which registered inside the application.",
                                },
                            }
                        }

                    },

            //Settings
            new Item
                    {
                        Title = " Settings ",
                        IsVisible = false,
                        text = new FormattedString
                        {
                            Spans =
                            {
                                new Span{
                                    // This section opens with a body span and no heading, then has
                                    // four heading/body pairs: fund, currency, transaction
                                    // classification and account classification. The body text is
                                    // built from several string literals joined with +, and the
                                    // "\n" pieces between them are the only line breaks the reader
                                    // sees.
                                    Text="From #Settings menu at the top right of the Home screen user can set application properties, as follows: "+"\n"+
                                    "- Change his email which used to receive the current password when forgotten."+
                                    "\n- Add and edit currencies."+"\n"+"- Add and modify transactions classification and determine the default classification."+
                                    "\n- Add and modify accounts classification and select the default account."+"\n",
                                },
                                new Span{
                                    Text="Enable / disable the Fund:"+"\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{
                                    Text="Smart Account is flexible and adaptable to meet users' needs. " +
                                    "The application produce a fund to manage and monitor a budget. " +
                                    "Users can activate / stop the fund at any time as needed without disruption the balance of transactions, reports, customer balances or lose any transaction."+"\n",
                                },
                                new Span{
                                    Text="Add currency :\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{
                                    Text=" The main currency of the application is the Dollar and is automatically added,"+"the user can add or modify the currencies that he wants to deal with through this screen by adding the 3-digit currency code in English (USD, YER ...) and then the currency name (American Dollar, Yemeni Riyal...)."+"\n",
                                },
                                new Span{
                                    Text="Transaction Classification :\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{
                                    Text=" Transactions Classification is one of the main features of the application where the user can distribute the transactions to several classifications and modify the application to be used according to his activity kind either Business or manage personal expenses. This feature enable users to know which item or classification that consumes his expenses more whether personal debt or expense, family expense or studying, business transactions …etc. Then the extraction of reports easily. User can classifying the transaction while entering it or when editing the previously entered." +"\n"+"A few classifications have been added automatically. The user can change their names and add new classifications according to his desired."+"\n"+"The default classification of transactions is facilitate and accelerate the insertion of transactions with the possibility to modify it at any time."+"\n",
                                },
                                new Span{
                                    Text="Accounts Classifications :\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{
                                    Text="User can classify and divide accounts into several categories according to the people and the quality of dealing with them, (Customers, suppliers, friends, relatives, employees, ... etc.) when opening their accounts for easy identification and knowledge of their assets and the extraction of reports for each category individually or all. The application has classifications added as an example and user can change their names and add new classifications and select the default classification." +"\n"+"The list of the default classification will appear first when you add a new transaction. User can modify the default rating at any time."
                                },
                            }
                        }

                    },

            //Budget
            new Item{
                        Title ="Fund",
                        IsVisible = false,
                        text = new FormattedString
                        {
                            Spans =
                            {
                                new Span{
                                    // Sub-headings in this section set FontSize = 12, so they
                                    // render at that fixed size under the top heading, which keeps
                                    // the label's default size. The two "Advantages" headings also
                                    // set BackgroundColor = Color.Yellow, which highlights them
                                    // against the other sub-headings. The FontSize and
                                    // BackgroundColor properties are set with a leading comma on a
                                    // new line, but they belong to the same object initializer.
                                    Text=" Enable / Disable the Fund:\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{
                                    Text="Smart Account is flexible and adaptable to meet users' needs. " +
                                    "The application contains a fund to manage and monitor a budget and users can activate / stop the fund at any time and as needed without disruption the balance of transactions, reports, customer balances or lose any transaction."+"\n"
                                },
                                 new Span{
                                    Text="Enable the Fund :\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue, FontSize=12
                                },
                                new Span{
                                    Text="User can take the advantage of this property to allocate project funds with a dedicated budget to manage income and cash out. The Fund balance needs to be fed by the amount of the budget by pressing the button  #Add Balance icon " +
                                    " from screen New Transaction. The amount of feed will be calculated from your *Capital Account."+"\n",
                                },
                                 new Span{
                                    Text="The Advantages of Enable Fund:\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue, FontSize=12
                                     ,BackgroundColor = Color.Yellow
                                },
                                 new Span{
                                    Text="-Controlling expenses and revenues with the fund's balance and not allowing the fund's balance to be exceeded or disclosed."+"\n"+
                                     "- Easy to monitor the budget and find out the remaining balance."+"\n"+"- Divide transactions to forward and cash according to the transaction type."+"\n",
                                },

                                new Span{
                                    Text="Disable the Fund:\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue,FontSize=12
                                },
                                new Span{
                                    Text=" If a user want to record any debt or other expenses that he does not want it to be included in the account of the fund or affect its balance, he shall disable the Fund and enable it again whenever he wishes."+"\n",
                                },
                                 new Span{
                                    Text="The Advantages  of Disable Fund:\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue,FontSize=12
                                     ,BackgroundColor = Color.Yellow
                                },
                                 new Span{
                                    Text="-The ease and speed of recording transactions."+"\n"+"-No need to feed the fund and monitor its balance."+"\n"+"- Work without limit and treat all accounts and amounts as one budget for the user."+"\n"
                                }
                            }
                        }
                    },

            //Customers
            new Item
                    {
                        Title = " Add Account ",
                        IsVisible = false,
                        text = new FormattedString
                        {
                            Spans =
                            {
                                new Span{
                                    // The whole section is one unstyled span. Its inner lines are
                                    // separated by the \n characters at the start of some literals
                                    // rather than at the end, so each sentence after the first
                                    // begins on its own line.
                                    Text="The user can open the client accounts who will deal with " +
                                    "through this screen. " +
                                    "This screen contains the basic customer data: name, phone number, account opening date, address and account classification which is entered from the list of settings menu."+"\n An unlimited number of client accounts can be opened. 100 transaction is allowed in the free version of the app." +"\nThe account holder's data can be changed or permanently deleted through (New Transaction) screen."
                                },
                               
                            }
                        }
                    },

             //opreations
            new Item{
                        Title ="New Transaction",
                        IsVisible = false,
                        text = new FormattedString
                        {
                            Spans =
                            {
                                new Span{
                                    // The longest section, mixing four styles. Plain body spans, a
                                    // top heading coloured with Color.FromHex("BE4B47") instead of
                                    // blue, blue headings, and green bold size-12 lead-ins. Spans
                                    // without a trailing \n, such as the green "If the Fund is
                                    // disable " lead-in, "-Cash:   " and the yellow "*"-prefixed
                                    // labels, flow straight into the next span on the same line.
                                    // Their trailing spaces are what separate them from the
                                    // following text.
                                    Text="This is the basic screen through which most of the available operations are executed in the application:"+"\n"+
                                    "- Display customers names and numbers divided in categories, and the default classification list will appear first."+
                                    "\n- Currency selection."+"\n"+"- Feed the fund and check its current balance - if the fund is enabled."+"\n"+
                                    "- View customers account."+"\n"+
                                    "- View all customers data, current balance and the all transactions which carried out on his account arranged by entry date and time."+"\n"+
                                    "- communication button by phone."+"\n"+
                                    "- Share the current balance with SMS or WhatsApp."+"\n"+
                                    "- Export the account statement to a PDF file to be saved or shared via all the available means of sharing on the phone."+"\n"+
                                    "- Edit customer data or the account classification."+"\n"+
                                    "- Edit, categorize, or delete transactions."+"\n"+
                                    "- Delete the entire customer account - taking into settlement the account of customer's balance in all currencies whether the balance is credit or debit, knowing that the other parties to the transactions have been made on this account from the Fund or other clients will not be cancelled, and their balances will not be effected by this procedure."+"\n"
                                 },
                                new Span{
                                    Text="-The available operations through #New Transaction screen :\n"
                                    ,FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.FromHex("BE4B47")
                                },
                                new Span{
                                    Text="-Transfer to another client account:\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{
                                   Text="with the same currency, and the Fund balance will not be effected."+"\n",

                                },
                                 new Span{
                                    Text="-Add Transaction :\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                 new Span{
                                    Text="If the Fund is disable ",FontAttributes = FontAttributes.Bold, FontSize=12, TextColor=Color.Green
                                },
                                new Span{
                                    Text="all the transactions whether debit, credit or transfer will appear in the client's account at the top of the list."+"\n"+" – arrange the transactions according to the entry date and time not the transaction date, and will affect the customer's balance only whether an addition or deduction."+"\n"

                                },
                                new Span{
                                    Text="It the Fund is enable ",FontAttributes = FontAttributes.Bold, FontSize=12, TextColor=Color.Green
                                },
                                new Span{
                                    Text="the transactions are divided to two types:"+"\n"

                                },
                                 new Span{
                                    Text="-Cash:   ",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue, FontSize=12
                                },
                                 new Span{
                                    Text="All (cash) transactions whether an addition or deduction will be performed through the fund and the application will not allow to disclose or exceed the balance of the fund. The transaction will appear in the top of the client statement - transactions order is according to the entry date and time not the transaction date - and affect the balance of the client and the Fund whether addition or deduction."+"\n"
                                },
                                new Span{
                                    Text="-Non-cash:   ",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue, FontSize=12
                                },
                                new Span{
                                    Text="All (Non-cash) transactions whether an addition or deduction will appear in the top of the client statement - transactions order is according to the entry date and time not the transaction date - and affect only the customer's balance whether addition or deduction."+"\n"
                                },

                                new Span{
                                    Text="*Transaction Classification: ",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue , FontSize=12
                                     ,BackgroundColor = Color.Yellow
                                },
                                new Span{
                                    Text=" It is by categories previously entered from the Settings menu."+"\n"
                                },
                                new Span{
                                    Text="*Calculator: ",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue , FontSize=12
                                     ,BackgroundColor = Color.Yellow
                                },
                                new Span{
                                    Text=" To quickly collect amounts."+"\n"
                                },
                                new Span{
                                    Text="*Camera: ",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue , FontSize=12
                                     ,BackgroundColor = Color.Yellow
                                },
                                new Span{
                                    Text="To document any invoice or bond or receipt related to this transaction."+"\n"
                                },
                                new Span{
                                    Text="*Notifications: ",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue , FontSize=12
                                     ,BackgroundColor = Color.Yellow
                                },
                                new Span{
                                    Text="To follow the transaction later by clicking the calendar icon and setting the alarm date. The system will display a notification on the determined date. The alarm will appear once by the time set from the #Notifications even if the application is not open."+"\n"
                                },
                                new Span{
                                    Text="*To share, delete or edit the transaction and its data."
                                    ,FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue , FontSize=12
                                     ,BackgroundColor = Color.Yellow
                                },
                                new Span{
                                    Text="Press the transaction once and perform the desired action"
                                },
                            }
                        }
                    },

            //Reminder
            new Item
                    {
                        Title = "Notifications",
                        IsVisible = false,
                        text = new FormattedString
                        {
                            Spans =
                            {
                                new Span{

                                    // A single span assembled from many string literals. The
                                    // standalone " " and the leading or trailing spaces inside the
                                    // fragments supply the word gaps where one literal ends and
                                    // the next begins. Removing them would glue words together,
                                    // because + adds no separator.
                                    Text="The Notifications feature in Smart Accountant application makes it easy for a user to keep track of his "+"debts and remind him of their due dates with flexibility and ease."+
                                    " "+"This screen allows the user to view and manage the transactions alerts and their maturity dates with the" +
                                    " possibility of deleting them or postponing them to another time."+"\n"+"The alarm time will be set according to the user's " +
                                    "will by clicking on the calendar icon on the top right of the screen. The Time field will be activated, and user" +
                                    " can set the daily time – format 24 hours – that the application will notify the user at this time for the required" +
                                    " alerts, even if the application is not open at that time. List of notifications due on today's date and beyond are" +
                                    " displayed on the #Existing tab.\n"+"The old notification can be viewed by clicking on #Previous with the possibility to submit or delete their due date."
                                },
                            }
                        }
                    },

            //Reports
            new Item
                    {
                        Title = "Reports",
                        IsVisible = false,
                        text = new FormattedString
                        {
                            Spans =
                            {
                                new Span{

                                    // An intro body span followed by two heading/body pairs. The
                                    // "*Detailed reports:" and "*Total Reports:" headings carry no
                                    // \n, so each heading and the first line of its body share one
                                    // line and run on without a space. Inside the Total Reports
                                    // body, one literal joined with + starts "The report display"
                                    // directly after a full stop, again with no added space.
                                    Text="The application provides a variety of different reports (Detailed, Total) " +
                                    "with flexibility in adjustment and quick response according to classifications of accounts " +
                                    "and transactions in all currencies added in the application to all customers or one customer as the user's needs and easy access to the required data, as follows:"+"\n",
                                },
                                new Span{
                                    Text="*Detailed reports:",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{
                                    Text="To know the transaction that occurred during a specified period for a one account " +
                                    "or for all accounts " +
                                    "according to classification of transaction and accounts, as follows:"+"\n"+
                                    "- Select the classification of accounts or select all."+"\n"+"- select the classification of the transactions or select all."
                                    +"\n"+"- Select the currency."+"\n"+"- Set the search period."+"\n"+"- Then Enter the name of the account to be " +
                                    "searched for or the transactions will be made to all customers in the period specified by the selected" +
                                    " classification."+"\n"+"- The pre-search opening balance."+"\n"+"- Total for the selected search period."+"\n"+
                                    "- The current balance appears at the bottom of the screen for selected options up to" +
                                    " the moment and not for the search-only period for comparison."+"\n"+
                                    "- To share a single transaction click on it."+"\n"+
                                    "- To share the entire report, convert it to a PDF by clicking the Custom button." +
                                     " Then share it with all available means in the phone."+"\n"

                                },
                                new Span{
                                    Text="*Total Reports:",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{
                                    Text="This report displays account balances until today for all accounts " +
                                    "by  #account classification or #All in the specified currency or search for a specific customer," +
                                    " which makes it easier for the user to know the balances of customers who deal with them and know the debt that he has easily."
                                    +"The report display the current balance for all the showing accounts in this list." +
                                    "User can convert the report to a PDF and share it.\n"+"When first login, the balances of the customers that" +
                                    " are within default classification list appear first, then move through the opposite arrows at the top right" +
                                    " of the screen or search for a specific customer name."
                                },
                            }
                        }

                    },

            //Lock
            new Item

                    {
                        Title = "Balance Closing",
                        IsVisible = false,
                        text = new FormattedString
                        {
                            Spans =
                            {
                                new Span{
                                    // One unstyled span holding the whole balance-closing notice.
                                    // It has no trailing newline because nothing follows it in
                                    // this section.
                                    Text="You can close the balance for an account by entering it and clicking on the lock icon next to the name. This process will clear all transactions that were made on this account and consolidate them into a single record with the total balance of those transactions.. Therefore, it is preferable to secure data before doing this action or save a copy as PDF for your reference if required. "
                                },
                            }
                        }

                    },

            //backup
            new Item
                    {
                        Title = " Backup and Restore Data ",
                        IsVisible = false,
                        text = new FormattedString
                        {
                            Spans =
                            {
                                new Span{
                                    // Two heading/body pairs, for securing data and for restoring
                                    // it, each styled like the other blue headings. The folder and
                                    // file names appear only as display text here. Nothing in this
                                    // class reads or writes them.
                                    Text=" Secure Data:\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{
                                    Text="The application automatically make a daily backup for data at 04 AM under name" +
                                    " DailyBck.db3 in the internal memory of the phone device in #SmartAcc >>> Backup folder. " +
                                    "The user can manually secure his " +
                                    "data at any time he wishes, and it will be in a different name than the name of the " +
                                    "data that is automatically secured by the application."+"\n"+"Through this is icon, data " +
                                    "can be shared and sent via all means available in the customer's phone immediately after Secure, such as" +
                                    " saving a copy in Google Drive or send the data to another device when the user changes it."+"\n",
                                },
                                new Span{
                                    Text="Restore :\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue
                                },
                                new Span{
                                    Text="From this icon, user can restore any copy of the previous backup in the phone device" +
                                    " if he lost the data, changes his phone, wants return to a specific period of time," +
                                    " or retrieve any copy that he has previously shared. This is done by placing the copy " +
                                    "to be retrieved in in the internal memory of the phone device in #SmartAcc >>> Backup folder. "+"When " +
                                    "clicking on this icon, user can review Varity files to restore data form it " +
                                    "or restore data from Backup file of the application directly. Noting that any" +
                                    " operations performed after the recovered data will not be reflected in the current application data."

                                },
                            }
                        }
                    },


              //Comment
            new Item
                    {
                        Title = " Communication and Technical Support ",
                        IsVisible = false,
                        text = new FormattedString
                        {
                            Spans =
                            {
                                new Span{
                                    // This heading alone uses FontSize = 15, which makes it the
                                    // largest text in the guide. The body below it separates its
                                    // contact lines with blank lines by using "\n"+"\n".
                                    Text=" Mobile /WattsApp:\n",FontAttributes = FontAttributes.Bold, TextDecorations = TextDecorations.Underline, TextColor=Color.Blue, FontSize=15
                                },
                                new Span{
                                    Text="+000000000001\n+000000000002\n"+"\n"+
                                    "Email : support@mail.example"+"\n"+"\n"+
                                    " nPleased with your suggestions ... Thankful for using application\nSmart Accountant."
                                },
                            }
                        }


                    },
            };
        }
        /// <summary>
        /// Gives the list accordion behaviour, where tapping a section shows its body and hides any
        /// other. Trace with sections A and B: the first tap on A sets A visible and stores A.
        /// Tapping A again hides it, and a third tap shows it again. Tapping B then hides A and
        /// shows B. As long as IsVisible only changes through this method, at most one section is
        /// visible at a time. Item must be non-null and inside Items, otherwise setting IsVisible
        /// or UpDateItems throws.
        /// </summary>
        public void ShoworHiddenItems(Item Item)
        {
            // The comparison uses the == operator on Item. It is true when the caller passes the
            // same section as last time, including right after that section was collapsed. On the
            // first call _oldItem is null, so this branch is skipped for any non-null Item.
            if (_oldItem == Item)
            {
                // A repeat tap flips the current state instead of forcing it on, so the same
                // section can be opened and closed by tapping it repeatedly.
                Item.IsVisible = !Item.IsVisible;

                // Only this one section changed, so only it is pushed back through the collection.
                // _oldItem is already this section and needs no separate update.
                UpDateItems(Item);
            }
            else
            {
                // The guard covers the first call, when no section has been tapped yet and there
                // is nothing to collapse.
                if (_oldItem != null)
                {
                    // The previous section is set to hidden even if a repeat tap has already
                    // collapsed it. Setting it again is harmless but still causes a
                    // remove-and-insert of that row.
                    _oldItem.IsVisible = false;
                    // The old section is refreshed before the new one. As a result the collection
                    // raises its events first for the row being closed, then for the row being
                    // opened.
                    UpDateItems(_oldItem);
                }
                // A different section always opens on its first tap, whatever its IsVisible was
                // before, so switching sections never leaves the new one closed.
                Item.IsVisible = true;
                // This pushes the newly opened section through the collection so its row is
                // rebuilt with the body showing.
                UpDateItems(Item);
            }
            // Records this call's section for the next comparison. It runs on both branches, so
            // _oldItem always ends up as the most recently tapped section, whether that section is
            // now open or closed.
            _oldItem = Item;

        }

        /// <summary>
        /// Makes the collection report a change for one section without altering the order.
        /// Removing and inserting each raise an ObservableCollection CollectionChanged event, so a
        /// view bound to Items drops that row and creates it again, reading the section's current
        /// IsVisible. The section must be in Items. Otherwise IndexOf returns -1, Remove does
        /// nothing, and Insert(-1, ...) throws ArgumentOutOfRangeException.
        /// </summary>
        void UpDateItems(Item Item)
        {
            // The index is captured before removal. Once the section is removed, every later
            // element shifts down one place and the position could no longer be found.
            int oldIndex = Items.IndexOf(Item);
            // Removing first and then inserting at the saved index restores the exact position.
            // For a section at index 3 of 12, Remove leaves 11 elements and Insert(3) puts it back
            // at 3, ahead of the element that had shifted into that slot.
            Items.Remove(Item);
            // The same object goes back in, so _oldItem and any other reference to the section
            // stay valid after the refresh.
            Items.Insert(oldIndex, Item);
        }
    }
}
