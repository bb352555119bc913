/*
 * Abstract base for request handlers. It stores the command, service id, activation, new-password
 * and confirmation strings, which start as null and are set through the set* properties before a
 * subclass such as PwdMngr reads them. It also sizes fonts from screen height and stored settings.
 */
using Plugin.Messaging;

using System;

using Xamarin.Forms;
using Xamarin.Essentials;






using SmartAccount.Setting;
using SmartAccount.lang;

namespace SmartAccount.Sender
{
    public abstract class Sender
    {
       
        static public readonly string version = "v=21;";

     

        protected string command = null;
        protected string passactivition = null;
        protected string newpassword = null;
        protected string confirmationCode = null;
        protected string serviceId = null;

       
        public string setserviceId { get { return serviceId; } set { serviceId = value; } }
        public string setCommand { get { return command; } set { command = value; } }

        

       

        /// <summary>
        /// When the Font setting is "1", the platform default Label size is used. Otherwise screen
        /// height is divided by 45 for en-US, or for left-to-right flow when no language is stored,
        /// and by 39.8 in every other case, then rounded. A height of 900 with en-US gives 20.
        /// </summary>
        public static double GetScaledFontSize()
        {
            if (Setting.Settings.Font == "1")
                                       return Device.GetNamedSize(NamedSize.Default, typeof(Label));
            

            double calc = 39.8;
            if (string.IsNullOrEmpty(Setting.Settings.language) == true)
            {
                if (Device.FlowDirection == FlowDirection.LeftToRight)
                {
                    calc = 45;
                }
            }
            else if (Setting.Settings.language == "en-US")
            {
                calc = 45;
            }

            double b = App.screenHeight / calc;
            return Math.Round(b);
        }


        public string setpassactivition { get { return passactivition; } set { passactivition = value; } }
        public string setnewpassword { get { return newpassword; } set { newpassword = value; } }
        public string setconfirmationCode { get { return confirmationCode; } set { confirmationCode = value; } }        
    }

}
