// Stand-in for Android.App.Result: the result code of an activity started for a result.
namespace Android.App
{
    public enum Result
    {
        Ok = -1,
        Canceled = 0
    }
}
