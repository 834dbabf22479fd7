/*
 * Builds compiled delegates from expression trees that call a property's public accessor on a
 * target typed as TTarget, so repeated access skips reflection invoke. Each call compiles a new
 * delegate. The Try methods return false when the property has no usable public instance accessor.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reflection;

namespace Prilarel.Model.Shared;

public static class ReflectionExtensions
{
	public static bool TryGetSetterDelegate<TTarget>(this PropertyInfo propertyInfo, [NotNullWhen(true)] out Action<TTarget, object?>? setter)
	{
		var method = propertyInfo.GetSetMethod();
		// GetSetMethod returns public setters only; requiring exactly one parameter rules out
		// indexer setters.
		if (method is null || method.IsStatic || method.GetParameters() is not { Length: 1 })
		{
			setter = null;
			return false;
		}

		// parameters
		var paramObject = Expression.Parameter(typeof(object));
		// The value is cast to the property type at call time, which unboxes value types; a value
		// of the wrong type then throws InvalidCastException.
		var convertedParamObject = Expression.Convert(paramObject, propertyInfo.PropertyType);

		var target = Expression.Parameter(typeof(TTarget));
		var convertedTarget = Expression.Convert(target, propertyInfo.DeclaringType!);

		// body
		var call = Expression.Call(convertedTarget, method, convertedParamObject);

		// function
		var expr = Expression.Lambda<Action<TTarget, object?>>(call, target, paramObject);

		setter = expr.Compile();
		return true;
	}

	public static bool TryGetGetterDelegate<TTarget>(this PropertyInfo propertyInfo, [MaybeNullWhen(false)] out Func<TTarget, object?> getter) =>
		propertyInfo.TryGetGetterDelegate<TTarget, object?>(out getter);

	public static bool TryGetGetterDelegate<TTarget, TProperty>(this PropertyInfo propertyInfo, [MaybeNullWhen(false)] out Func<TTarget, TProperty?> getter)
	{
		var method = propertyInfo.GetGetMethod();
		if (method is null || method.IsStatic || method.GetParameters() is not { Length: 0 } || propertyInfo.DeclaringType is null)
		{
			getter = null;
			return false;
		}

		// parameters
		var target = Expression.Parameter(typeof(TTarget));
		var convertedTarget = Expression.Convert(target, propertyInfo.DeclaringType);

		// body
		var call = Expression.Call(convertedTarget, method);
		// Converting to TProperty boxes value-type results when TProperty is object.
		var convertedCall = Expression.Convert(call, typeof(TProperty));

		// function
		var expr = Expression.Lambda<Func<TTarget, TProperty?>>(convertedCall, target);

		getter = expr.Compile();
		return true;
	}
}
