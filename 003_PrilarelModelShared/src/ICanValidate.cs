using System;

namespace Prilarel.Model.Shared
{
    /// <summary>
    /// Adding this interface to a model class allows you to use compiler-time checks and
    /// run-time error checking to protect exchanges of the serialized class instance.
    /// </summary>
    public interface ICanValidate
    {
        /// <summary>
        /// Validate the current state of this instance of the model and
        /// return either null to indicate it is valid or a non-empty string to
        /// indicate it is invalid and provide the reason it is invalid.
        /// </summary>
        /// <returns>Non-null string indicates not valid. Null indicates valid.</returns>
        string Validate();

        /// <summary>
        /// Instructs this object to validate its current state and to throw an exception if the state
        /// is not valid. If no exception is thrown, the object is considered valid by this library.
        /// </summary>
        public void ThrowIfInvalid()
        {
            // As a default interface member, this is reachable only through an ICanValidate
            // reference. Any non-null result counts as invalid, even an empty string.
            string errorResult = Validate();
            if (errorResult != null)
            {
                // GetType names the concrete model class, not the interface.
                throw new Exception("Model " + this.GetType().Name + " is invalid! " + errorResult);
            }
        }
    }
}
