/*
 * Wraps device actions used across the app: picking a layout direction from the saved language,
 * asking for runtime permissions, and starting calls, SMS, WhatsApp messages, email and fixed
 * social links. GetDirection reads Settings.language on every property read, so a language change
 * takes effect on the next read. RequestPermission is the shared permission step used by ChkCamera
 * and MakeCall. MakeCall, WAppCall and both SMS methods rewrite a leading "00" as "+". Most
 * methods are async void, so callers cannot await them or catch their errors, and each wraps its
 * body in try/catch.
 */
using Plugin.Messaging;
using SmartAccount.Setting;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartAccount.Call
{
    /// <summary>
    /// Gives two direction values: _GetDirection is the opposite of the language's natural
    /// direction, and _GetDirectionD is the natural direction itself.
    /// </summary>
    public class GetDirection
    {

        /// <summary>
        /// Recomputed on each read; no value is cached.
        /// </summary>
        public static FlowDirection _GetDirection
        {
            get
            {
                return GetValue();
            }
        }
        public static FlowDirection _GetDirectionD
        {
            get
            {
                return GetValueD();
            }
        }
        /// <summary>
        /// Mirrored rule: an empty language falls back to the opposite of Device.FlowDirection;
        /// "ar" gives LeftToRight and any other non-empty code, such as "en", gives RightToLeft.
        /// </summary>
        static FlowDirection GetValue()
        {
            try
            {
                if (string.IsNullOrEmpty(Settings.language))
                {
                    if (Device.FlowDirection == FlowDirection.RightToLeft)
                        return FlowDirection.LeftToRight;
                    else
                        return FlowDirection.RightToLeft;
                }
                else
                {
                    if (Settings.language == "ar")
                        return FlowDirection.LeftToRight;
                    else
                        return FlowDirection.RightToLeft;
                }
            }
            catch
            {
                // If reading the setting throws, this falls back to the same device-based mirrored
                // choice as the empty-language branch.
                if (Device.FlowDirection == FlowDirection.RightToLeft)
                    return FlowDirection.LeftToRight;
                else
                    return FlowDirection.RightToLeft;
            }
        }

        /// <summary>
        /// Natural rule: an empty language uses Device.FlowDirection unchanged; "ar" gives
        /// RightToLeft and any other code gives LeftToRight.
        /// </summary>
        static FlowDirection GetValueD()
        {
            try
            {
                if (string.IsNullOrEmpty(Settings.language))
                    return Device.FlowDirection;
                else
                {
                    if (Settings.language == "ar")
                        return FlowDirection.RightToLeft;
                    else
                        return FlowDirection.LeftToRight;
                }
            }
            catch
            {
                // On failure this returns the opposite of the device direction.
                if (Device.FlowDirection == FlowDirection.RightToLeft)
                    return FlowDirection.LeftToRight;
                else
                    return FlowDirection.RightToLeft;
            }
        }
    }


    internal class Call
    {

        /// <summary>
        /// Asks for camera, storage-read and photo access one after another. A refusal only shows
        /// an alert, the next request still runs, and nothing tells the caller which permissions
        /// were granted.
        /// </summary>
        public static async void ChkCamera()
        {
            try
            {
                var locationStatus = await RequestPermission<Permissions.Camera>();
                if (!locationStatus)
                {
                    await Application.Current.MainPage.DisplayAlert("Permission", "Request camera permission", "OK");
                }

                var filestatus = await RequestPermission<Permissions.StorageRead>();
                if (!filestatus)
                {
                    await Application.Current.MainPage.DisplayAlert("Permission", "Request storage read permission", "OK");
                }

                var isphotos = await RequestPermission<Permissions.Photos>();
                if (!isphotos)
                {
                    await Application.Current.MainPage.DisplayAlert("Permission", "Request photo permission", "OK");
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks the current status first so that a granted permission is not prompted again.
        /// Granted returns true and Disabled returns false, both without a prompt. Any other
        /// status, such as Denied or Unknown, leads to a system request whose result counts only
        /// when it is Granted. An exception shows its message in an alert and returns false.
        /// </summary>
        public static async Task<bool> RequestPermission<T>() where T : Permissions.BasePermission, new()
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<T>();

                switch (status)
                {
                    case PermissionStatus.Granted:
                        return true;
                    case PermissionStatus.Disabled:
                        return false;
                }
                var request = await Permissions.RequestAsync<T>();
                switch (request)
                {
                    case PermissionStatus.Granted:
                        return true;
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "OK");
                return false;
            }
        }

        /// <summary>
        /// Dials through the messaging plugin when the device can place calls, and otherwise tries
        /// a tel: URI through the launcher. An empty number does nothing.
        /// </summary>
        public static async void MakeCall(string number)
        {
            try
            {
                // International prefix: "00441234" becomes "+441234". A null number throws here
                // and ends in the "Call not supported" alert.
                if (number.StartsWith("00"))
                    number = "+" + number.Substring(2);
                // On iOS the phone permission is requested first, but its result does not stop the
                // call.
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                    await RequestPermission<Xamarin.Essentials.Permissions.Phone>();
                if (!string.IsNullOrEmpty(number))
                {
                    var phoneDialer = CrossMessaging.Current.PhoneDialer;
                    if (phoneDialer.CanMakePhoneCall)
                    {
                        phoneDialer.MakePhoneCall(number);
                    }
                    else
                    {
                        // Fallback for devices without a usable dialer. If no app handles tel:,
                        // the method ends silently.
                        var uriWhats = string.Format("tel:{0}", number);
                        if (await Launcher.CanOpenAsync(new Uri(uriWhats)))
                            await Launcher.OpenAsync(new Uri(uriWhats));
                    }
                }

            }
            catch
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Call not supported", "OK");
            }
        }


        /// <summary>
        /// Click handler that opens a fixed WhatsApp message link if the launcher can handle it.
        /// Failures are ignored without any alert.
        /// </summary>
        public static async void whats_Clicked(object sender, EventArgs e)
        {
            try
            {
                var uriWhats = "https://wa.me/message/EXAMPLECODE0"; 
                if (await Launcher.CanOpenAsync(uriWhats))
                    await Launcher.OpenAsync(uriWhats);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same pattern as whats_Clicked, for a fixed Facebook page link.
        /// </summary>
        public static async void Face_Clicked(object sender, EventArgs e)
        {
            try
            {
                var uriface = "https://m.facebook.com/example.page/";
                if (await Launcher.CanOpenAsync(uriface))
                    await Launcher.OpenAsync(uriface);
            }
            catch
            {
            }
        }
        

        /// <summary>
        /// Opens WhatsApp's send link with the message appended as the text parameter. Only an
        /// exception produces the not-installed alert; a false CanOpenAsync just ends the method.
        /// </summary>
        public static async void WAppCall(string number, string message)
        {
            try
            {
                if (number.StartsWith("00"))
                    number = "+" + number.Substring(2);
                var uriWhats = $"https://api.whatsapp.com/send?text=" + message;
                if (await Launcher.CanOpenAsync(uriWhats))
                    await Launcher.OpenAsync(uriWhats);
            }
            catch
            {
                await Application.Current.MainPage.DisplayAlert("Not Installed", $"Whatsapp Not Installed", "ok");
            }
        }
        /// <summary>
        /// Builds the body from a resource label, " : ", the amount text and the currency, then
        /// opens the SMS composer when the device supports it.
        /// </summary>
        public static async void SendSMS(string message, string number ,string currency)
        {
            try
            {
                if (number.StartsWith("00"))
                    number = "+" + number.Substring(2);
                string smsBody;
                var _resourceApp = App._resourceApp;
                // message must parse as a decimal; text like "12a" throws and ends in the "SMS not
                // supported" alert. A negative amount such as "-50" selects the "onYou" label, and
                // zero or positive selects "Yours". The original text, sign included, goes into
                // the body.
                if (decimal.Parse(message) < 0)

                   smsBody = _resourceApp.GetString("onYou") + " : " + message+ currency;
                else
                    smsBody = _resourceApp.GetString("Yours") + " : " + message + currency;

                var messenger = CrossMessaging.Current.SmsMessenger;
                if (messenger.CanSendSms)
                {
                    messenger.SendSms(number, smsBody);
                }
            }
            catch
            {
               await Application.Current.MainPage.DisplayAlert("Error", $"SMS not supported", "OK");
            }
        }
        /// <summary>
        /// Variant of SendSMS that skips amounts equal to zero and sends in the background without
        /// opening a composer.
        /// </summary>
        public static async void SendSMSgrp(string message, string number , string currency)
        {
            try
            {
                if (number.StartsWith("00"))
                    number = "+" + number.Substring(2);
                var _resourceApp = App._resourceApp;
                if (decimal.Parse(message) != 0)
                {
                    string smsBody;
                    if (decimal.Parse(message) < 0)
                        smsBody = _resourceApp.GetString("onYou") + " : " + message + currency;
                    else
                        smsBody = _resourceApp.GetString("Yours") + " : " + message + currency;

                    var messenger = CrossMessaging.Current.SmsMessenger;
                    // If background sending is unsupported, nothing is sent and no alert is shown.
                    if (messenger.CanSendSmsInBackground)
                    {
                        messenger.SendSmsInBackground(number, smsBody);
                    }
                }
            }
            catch (Exception ex)
            {
               // Unlike SendSMS, the alert shows the exception text with a localized title and
               // button.
               await Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), ex.Message, App._resourceApp.GetString("ok"));
            }
        }


        /// <summary>
        /// Hands the number and message to the platform's ISALocHelper implementation, passing null
        /// as the first argument. If no implementation is registered, DependencyService.Get returns
        /// null and the resulting exception leads to the alert.
        /// </summary>
        public static async void SendActive(string message, string number)
        {
            try
            {
                DependencyService.Get<ISALocHelper>().smsWhatsapp(null, number, message);
            }
            catch
            {
                await Application.Current.MainPage.DisplayAlert("Error", $"Whatsup not supported", "OK");
            }
        }


        /// <summary>
        /// Returns a Task, unlike the other senders, so callers can await the opening of the
        /// composer. recipients becomes the To list, and a device without email support gets an
        /// alert instead of an exception.
        /// </summary>
        public static async Task SendEmail(string subject, string body, List<string> recipients)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients,
                };
                await Email.ComposeAsync(message);
            }
            catch
            {
                await Application.Current.MainPage.DisplayAlert("Error", $"Email is not supported on this device", "OK");
            }
        }

    }
}
