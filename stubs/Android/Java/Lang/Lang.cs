// Stand-in for Java.Lang as the app calls it: JavaSystem (Exit hands the exit code to the
// stand-in device through DeviceHub.Exited), String and ICharSequence, and Exception, the base
// of the Java exceptions the stand-ins throw.
using StandIn;

namespace Java.Lang
{
    public static class JavaSystem
    {
        public static void Exit(int status)
        {
            DeviceHub.Exited?.Invoke(status);
        }

        public static long CurrentTimeMillis()
        {
            return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }

    public interface ICharSequence
    {
    }

    public sealed class String : ICharSequence
    {
        private readonly string _value;

        public String(string original)
        {
            _value = original;
        }

        public override string ToString()
        {
            return _value;
        }
    }

    public class Exception : System.Exception
    {
        public Exception(string message)
            : base(message)
        {
        }
    }
}
