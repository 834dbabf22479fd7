using System;

namespace Prilarel.Model.Shared
{
    /// <summary>
    /// Wraps a double that was checked to be at least zero when it was built.
    /// default(NonnegativeDouble) skips that check, but it holds 0.0, which still meets the rule.
    /// </summary>
    public readonly struct NonnegativeDouble : IEquatable<NonnegativeDouble>
    {
        /// <summary>
        /// The double value that this instance represents.
        /// </summary>
        public double Value { get; }

        /// <summary>
        /// Indicates whether the value is equal to zero.
        /// </summary>
        public bool IsZero => Value == 0.0;

        private NonnegativeDouble(double value)
        {
            Value = value;
        }

        /// <summary>
        /// Returns whether an instance of NonnegativeDouble can be constructed with the given double value.
        /// </summary>
        /// <param name="value">The proposed value to construct.</param>
        public static bool CanConstruct(double value)
        {
            // NaN fails this comparison and is rejected. Positive infinity and negative zero pass,
            // and negative zero then compares equal to zero in IsZero and Equals.
            return value >= 0.0d;
        }

        /// <summary>
        /// Construct an instance of this struct and throws an ArgumentException if it is not possible. Use <see cref="CanConstruct"/> to
        /// check if this will be possible.
        /// </summary>
        /// <param name="value">Value to create the instance from.</param>
        public static NonnegativeDouble Construct(double value)
        {
            if (!TryConstruct(value, out NonnegativeDouble instance))
            {
                throw new ArgumentException(string.Empty, nameof(value));
            }
            return instance;
        }

        /// <summary>
        /// Attempts to construct an instance of this struct and returns true if it succeeded.
        /// </summary>
        /// <param name="value">Value to create the instance from.</param>
        /// <param name="instance">Value created on success.</param>
        public static bool TryConstruct(double value, out NonnegativeDouble instance)
        {
            if (!CanConstruct(value))
            {
                // The default holds 0.0, which looks like a valid value, so callers must rely on
                // the return value rather than on instance.
                instance = default(NonnegativeDouble);
                return false;
            }
            instance = new NonnegativeDouble(value);
            return true;
        }

        /// <summary>
        /// Tests if two instances are equal in value.
        /// </summary>
        /// <param name="other">The instance to test against.</param>
        public bool Equals(NonnegativeDouble other)
        {
            // Uses double.Equals rather than ==. The two differ only for NaN, which this type
            // never admits.
            return Value.Equals(other.Value);
        }

        /// <summary>
        /// Tests if this instance is of the same type and whether its value is equal to another object.
        /// </summary>
        /// <param name="obj">Object to test against.</param>
        public override bool Equals(object obj)
        {
            return obj is NonnegativeDouble other && Equals(other);
        }

        /// <summary>
        /// Computes a hash code for this instance to allow efficient storage.
        /// </summary>
        public override int GetHashCode()
        {
            // Hashes the same wrapped value that Equals compares, so equal instances get equal
            // hashes.
            return Value.GetHashCode();
        }

        /// <summary>
        /// Allows for implicit conversion back to a double. This implicit conversion prevents us from being able
        /// implicitly define operators based on the type system. Readers are tasked to explicitly define any operators
        /// for interacting with this type that our question worthy. Adding an operator is done with any operator that would otherwise
        /// just rely on the type system ignoring our goals.
        /// </summary>
        /// <param name="instance">Instance to convert to a double</param>
        public static implicit operator double(NonnegativeDouble instance)
        {
            // Arithmetic on instances goes through this conversion and yields a plain double. A
            // result such as a difference is never rechecked and may be negative.
            return instance.Value;
        }

        /// <summary>
        /// Test if two instances of the same type are equal in value.
        /// </summary>
        /// <param name="leftDouble">One side of the equality.</param>
        /// <param name="rightDouble">Other side of the equality.</param>
        public static bool operator ==(NonnegativeDouble leftDouble, NonnegativeDouble rightDouble)
        {
            return leftDouble.Equals(rightDouble);
        }

        /// <summary>
        /// Test if two instances of the same type are not equal in value.
        /// </summary>
        /// <param name="leftDouble">One side of the inequality.</param>
        /// <param name="rightDouble">Other side of the inequality.</param>
        public static bool operator !=(NonnegativeDouble leftDouble, NonnegativeDouble rightDouble)
        {
            return !leftDouble.Equals(rightDouble);
        }
    }
}
