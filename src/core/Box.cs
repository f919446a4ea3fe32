namespace core
{
    /// <summary>
    /// Holds a value by reference, so whoever shares the box sees each change to it; onChanged
    /// is raised each time the value is set.
    /// </summary>
    public class Box<T>
    {
        public delegate void OnChanged();

        public event OnChanged onChanged;

        private T value;

        public Box()
        {
        }

        public Box(T value)
        {
            this.value = value;
        }

        public T Value
        {
            get { return value; }
            set
            {
                this.value = value;
                if (onChanged != null)
                {
                    onChanged();
                }
            }
        }

        public static implicit operator T(Box<T> box)
        {
            return box.Value;
        }
    }
}
