namespace Prilarel.Scripts.Api
{
    /// <summary>
    /// Utility extensions for <see cref="IComparable{TComparable}">comparable</see> values.
    /// </summary>
    public static class ComparisonExtensions
    {
        /// <summary>
        /// The epsilon used in approximate comparisons of all <see cref="double">double</see> values.
        /// </summary>
        public const double Epsilon = 1e-10;

        /// <summary>
        /// Determines whether the value lies between the specified minimum and maximum values.
        /// </summary>
        /// <param name="value">The comparable value to test.</param>
        /// <param name="minimum">The minimum value of the range (inclusive).</param>
        /// <param name="maximum">The maximum value of the range (inclusive).</param>
        public static bool IsInRange<TComparable>(this TComparable value, TComparable minimum, TComparable maximum) where TComparable : IComparable<TComparable>
        {
            var comparer = Comparer<TComparable>.Default;
            // Both bounds are inclusive. If minimum is greater than maximum, the result is always
            // false.
            return comparer.Compare(value, minimum) >= 0 && comparer.Compare(maximum, value) >= 0;
        }

        /// <summary>
        /// Determines whether instances of an enum are equal.
        /// </summary>
        public static bool EnumEquals<TEnum>(this TEnum firstEnum, TEnum secondEnum) where TEnum : Enum
        {
            // EqualityComparer<TEnum>.Default compares enums without boxing, unlike Enum.Equals.
            return EqualityComparer<TEnum>.Default.Equals(firstEnum, secondEnum);
        }

        /// <summary>
        /// Compares two instances of an enum.
        /// </summary>
        public static int EnumCompareTo<TEnum>(this TEnum firstEnum, TEnum secondEnum) where TEnum : Enum
        {
            // Orders by the underlying numeric value, not by name.
            return Comparer<TEnum>.Default.Compare(firstEnum, secondEnum);
        }

        /// <summary>
        /// Compares an approximate <see cref="double">double</see> value with another <see cref="double">double</see>
        /// </summary>
        public static int ApproxCompareTo(this double firstDouble, double secondDouble, double epsilon = Epsilon)
        {
            // The tolerance is absolute, not relative to magnitude. Example: 1.0 and 1.00000000005
            // compare as 0. It is not transitive: a ≈ b and b ≈ c do not imply a ≈ c. An epsilon
            // of zero or less makes the comparison exact.
            if (Math.Abs(firstDouble - secondDouble) < epsilon) return 0;
            // NaN and infinity differences fail the test above and land here. double.CompareTo
            // orders NaN below every number and equal to NaN, so two NaNs compare as 0.
            return firstDouble.CompareTo(secondDouble);
        }
        
        /// <summary>
        ///  Determines whether an approximate <see cref="double">double</see> value approximately equals another <see cref="double">double</see>
        /// </summary>
        public static bool ApproxEquals(this double firstDouble, double secondDouble, double epsilon = Epsilon)
        {
            // Every helper below derives from ApproxCompareTo, so all of them share the same
            // tolerance rules.
            return ApproxCompareTo(firstDouble, secondDouble, epsilon) == 0;
        }
        
        /// <summary>
        /// Determines whether an approximate <see cref="double">double</see> value is approximately greater than another <see cref="double">double</see>
        /// </summary>
        public static bool ApproxGreaterThan(this double firstDouble, double secondDouble, double epsilon = Epsilon)
        {
            // True only when firstDouble exceeds secondDouble by at least epsilon. Example: 1.0 +
            // 5e-11 is not greater than 1.0.
            return ApproxCompareTo(firstDouble, secondDouble, epsilon) > 0;
        }
        
        /// <summary>
        /// Determines whether an approximate <see cref="double">double</see> value is greater than or approximately equals another <see cref="double">double</see>
        /// </summary>
        public static bool ApproxGreaterThanOrEquals(this double firstDouble, double secondDouble, double epsilon = Epsilon)
        {
            // Also true when firstDouble is below secondDouble by less than epsilon.
            return ApproxCompareTo(firstDouble, secondDouble, epsilon) >= 0;
        }
        
        /// <summary>
        /// Determines whether an approximate <see cref="double">double</see> value is approximately less than another <see cref="double">double</see>
        /// </summary>
        public static bool ApproxLessThan(this double firstDouble, double secondDouble, double epsilon = Epsilon)
        {
            // True only when firstDouble is below secondDouble by at least epsilon.
            return ApproxCompareTo(firstDouble, secondDouble, epsilon) < 0;
        }
        
        /// <summary>
        /// Determines whether an approximate <see cref="double">double</see> value is less than or approximately equal to another <see cref="double">double</see>
        /// </summary>
        public static bool ApproxLessThanOrEquals(this double firstDouble, double secondDouble, double epsilon = Epsilon)
        {
            return ApproxCompareTo(firstDouble, secondDouble, epsilon) <= 0;
        }
    }
}
