// Stand-in for Android.OS.Bundle: saved state; the stand-in device never saves any, so
// activities are created with null.
namespace Android.OS
{
    public sealed class Bundle
    {
    }
}
