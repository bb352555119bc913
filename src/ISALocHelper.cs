namespace SmartAccount
{
    /// <summary>
    /// Device services that each platform supplies through the DependencyService: files,
    /// backup and restore, the device identifier, alarms, e-mail, messaging and ending the app.
    /// </summary>
    public interface ISALocHelper
    {
        string GetLocalFilePath(string filename);
        string GetPath(string filename);
        string GetIdentifier();
        void checkperm();
        void Backup(bool ToGDrive);
        string[] ListFiles();
        string[] ListDirectories(string path);
        void OpenDocument();
        void RestoreDB(string filePath, string srcFilename, string destFileName, bool IsCopy);
        void SendPwdEmail();
        void TReminder();
        void smsWhatsapp(string currency, string phone, string message);
        void Exit();
    }
}
