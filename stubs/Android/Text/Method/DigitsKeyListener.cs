// Stand-in for Android.Text.Method's key listeners: DigitsKeyListener keeps the characters it
// accepts.
namespace Android.Text.Method
{
    public interface IKeyListener
    {
    }

    public class DigitsKeyListener : IKeyListener
    {
        private DigitsKeyListener(string accepted)
        {
            Accepted = accepted;
        }

        internal string Accepted { get; }

        public static DigitsKeyListener GetInstance(string accepted)
        {
            return new DigitsKeyListener(accepted);
        }
    }
}
