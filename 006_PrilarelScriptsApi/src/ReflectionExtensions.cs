/*
 * Reflection helpers that create instances, compile property getters and read enum display names.
 * The two Try methods report failure through a false result and an empty out value rather than an
 * exception when the type or property does not fit. GetDisplayName forwards to GetEnumDisplayName,
 * which falls back to the value's own text when no display name is declared.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reflection;
using Prilarel.Scripts.Api.Attributes;

namespace Prilarel.Scripts.Api
{
    /// <summary>
    /// Extensions for reflection.
    /// </summary>
    public static class ReflectionExtensions
    {
        internal static bool TryCreateInstance<TInstance>(this Type type, [NotNullWhen(true)] out TInstance? instance)
        {
            instance = default;
            // Only types assignable to TInstance with a public parameterless constructor are
            // tried; GetConstructor with EmptyTypes does not find non-public constructors, so such
            // types return false without an attempt.
            if (typeof(TInstance).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) is not null)
            {
                try
                {
                    // Any exception from the constructor is swallowed here, so the caller only
                    // sees false.
                    instance = (TInstance?)Activator.CreateInstance(type);
                }
                catch
                {
                    // do nothing
                }
            }

            // Success is judged by the instance being non-null.
            return instance is not null;
        }

        /// <summary>
        /// Attempts to create a getter for an instance property that returns something assignable to <typeparamref name="TProperty"/>.
        /// </summary>
        internal static bool TryGetGetterDelegate<TTarget, TProperty>(this PropertyInfo propertyInfo, [MaybeNullWhen(false)] out Func<TTarget, TProperty> getter)
        {
            var getMethod = propertyInfo.GetGetMethod();
            // GetGetMethod returns only a public getter, and a getter with parameters (an indexer)
            // is rejected; the declaring type must derive from or equal TTarget for the cast below
            // to hold.
            if (getMethod?.GetParameters() is { Length: 0 }
                && typeof(TTarget).IsAssignableFrom(propertyInfo.DeclaringType))
            {
                var parameter = Expression.Parameter(typeof(TTarget));
                // The TTarget argument is cast to the declaring type before the call, and the
                // result is converted to TProperty, which boxes value types when TProperty is
                // object.
                var call = Expression.Call(Expression.Convert(parameter, propertyInfo.DeclaringType!), getMethod);
                var convert = Expression.Convert(call, typeof(TProperty));
                var lambda = Expression.Lambda<Func<TTarget, TProperty>>(convert, parameter);
                getter = lambda.Compile();
                return true;
            }

            getter = null;
            return false;
        }

        /// <returns>The display name for the enum value.</returns>
        public static string GetDisplayName<TEnum>(this TEnum value) where TEnum : Enum => GetEnumDisplayName(value);

        /// <returns>The display name for the enum value.</returns>
        public static string GetEnumDisplayName(object value)
        {
            // For a value with no single named member, such as an undefined number or a
            // combination of flags, GetMember finds nothing and the plain ToString text is
            // returned.
            return value.GetType().GetMember(value.ToString()!).FirstOrDefault()?.GetCustomAttribute<DisplayNameAttribute>(false)?.DisplayName
                ?? value.ToString()!;
        }
    }
}
