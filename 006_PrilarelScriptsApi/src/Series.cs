using System.Collections;
using System.Diagnostics;
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Scripts.Api
{
    /// <summary>
    /// Growable series. Reads past the end return the default without adding items. Writes past the
    /// end pad the gap with the default.
    /// </summary>
    public class Series<TItem> : ISeries<TItem>, IReadOnlyList<TItem>
    {
        /// <summary>
        /// Reads trigger on-demand calculation only while the owner is an Indicator.
        /// </summary>
        internal Script Owner { get; set; } = Script.Initializer;

        /// <summary>
        /// The default value used for out-of-range elements.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TItem _defaultValue = default!;

        /// <summary>
        /// Stores the series items.
        /// </summary>
        protected List<TItem> _values = [];

        /// <summary>
        /// Initializes a new instance of the <see cref="Series{TDataType}"/> class.
        /// </summary>
        public Series()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Series{TDataType}"/> class with a default value.
        /// </summary>
        /// <param name="defaultValue">The value to use for indexes beyond the number of items in the series.</param>
        public Series(TItem defaultValue)
        {
            // Also used to pad gaps, so padded items equal this value rather than default(TItem).
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// The default value for items in the series.
        /// </summary>
        protected virtual TItem DefaultValue => _defaultValue;

        /// <summary>
        /// Gets the number of elements in the collection.
        /// </summary>
        public int Count => _values.Count;

        /// <summary>
        /// Gets enumerator over the <see cref="Series{TDataType}"/>
        /// </summary>
        public IEnumerator<TItem> GetEnumerator() => _values.GetEnumerator();

        /// <summary>
        /// Gets enumerator over the <see cref="Series{TDataType}"/>
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => _values.GetEnumerator();

        /// <summary>
        /// Return value at provided index in the series. For out of range indexes the default value will be used.
        /// </summary>
        /// <param name="index">The index to query.</param>
        public virtual TItem this[int index]
        {
            get
            {
                ArgumentOutOfRangeException.ThrowIfNegative(index, nameof(index));
                if (Owner is Indicator ownerIndicator)
                {
                    // Calculates the owner up to the requested index before reading. Failures are
                    // stored on the indicator rather than thrown, so the read still returns.
                    ownerIndicator.CalculateUntillSafe(index);
                }

                // Count is unchanged by reads, however large the index.
                return index >= _values.Count ? DefaultValue : _values[index];
            }
            set
            {
                ArgumentOutOfRangeException.ThrowIfNegative(index, nameof(index));
                // Pads with the default up to and including the target. Example: Count 3, set
                // index 5: adds three defaults, making Count 6, then overwrites index 5.
                while (index >= Count)
                {
                    _values.Add(DefaultValue);
                }

                _values[index] = value;
            }
        }
    }
}
