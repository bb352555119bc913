namespace SmartAccount
{
    /// <summary>
    /// A picker item shown through its name.
    /// </summary>
    public class f<T>
    {
        public f(T value)
        {
            name = value;
        }

        public T name { get; set; }
    }
}
