/*
 * Handles the "pwd"/"CHGPWD" request. When a user password is already stored, it saves SecureEx's
 * encoding of Sender's new password into Settings.UserPass.
 */
using System;


using Xamarin.Forms;




namespace SmartAccount.Sender
{
    class PwdMngr : Sender
    {
        string passwardenc;
        
        public void controlMgr()
        {
            // command and serviceId start as null in Sender, so both must be set before this runs,
            // or Equals throws.
            if (command.Equals("pwd") && serviceId.Equals("CHGPWD"))
            {
                

                if (!Setting.Settings.IsUserPassSet)
                {
                    passwardenc = SecureEx.DecStr(Setting.Settings.UserPass, "SECRET_KEY_PLACEHOLDER");

                }
                else
                {
                    //change password
                    Setting.Settings.UserPass = SecureEx.EncStr(setnewpassword, "SECRET_KEY_PLACEHOLDER");
                }

               
            }
        }

        
    }


}
