namespace Prilarel.Model.Shared.Caching
{
    public partial class ConcurrentArrayCache<TValue>
    {
        /// <summary>
        /// A cache for the keys 0 to capacity - 1.
        /// </summary>
        public ConcurrentArrayCache(int capacity) : base(new TValue[capacity])
        {
            _capacity = capacity;
            _hasValue = new bool[capacity];
        }
    }
}
