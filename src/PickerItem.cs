namespace SmartAccount
{
    /// <summary>
    /// A picker item shown through its name.
    /// </summary>
    public class PickerItem<T>
    {
        public PickerItem(T value)
        {
            name = value;
        }

        public T name { get; set; }
    }
}
