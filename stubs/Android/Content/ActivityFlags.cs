// Stand-in for Android.Content.ActivityFlags: the intent flags the app sets (kept and shown).
using System;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        NewDocument = 524288,
        ClearWhenTaskReset = 524288,
        ClearTop = 67108864,
        NewTask = 268435456
    }
}
