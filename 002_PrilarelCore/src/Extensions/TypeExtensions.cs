/*
 * Reflection helpers that test for built-in numeric types and map properties to the TAttribute
 * instances placed on them.
 */
using System.Reflection;

namespace Prilarel.Core.Extensions;

public static class TypeExtensions
{
    /// <summary>
    /// Type.GetTypeCode reports an enum's underlying code, so enum types count as numeric. Char and
    /// Nullable&lt;int&gt; do not.
    /// </summary>
    public static bool IsNumericType(this Type type) =>  Type.GetTypeCode(type) switch
    {
	    TypeCode.Byte    or TypeCode.SByte   or 
	    TypeCode.UInt16  or TypeCode.UInt32  or TypeCode.UInt64  or
	    TypeCode.Int16   or TypeCode.Int32   or TypeCode.Int64   or
	    TypeCode.Decimal or TypeCode.Double  or TypeCode.Single
		    => true,
	    _   => false,
    };

    /// <summary>
    /// Calling GetType on a null object throws.
    /// </summary>
    public static bool IsNumericType(this object o) =>  Type.GetTypeCode(o.GetType()) switch
    {
	    TypeCode.Byte    or TypeCode.SByte   or 
	    TypeCode.UInt16  or TypeCode.UInt32  or TypeCode.UInt64  or
	    TypeCode.Int16   or TypeCode.Int32   or TypeCode.Int64   or
	    TypeCode.Decimal or TypeCode.Double  or TypeCode.Single
		    => true,
	    _   => false,
    };

    public static IReadOnlyDictionary<PropertyInfo, TAttribute[]> GetPropertyAttributeLookup<TAttribute>(this Type type, bool includeInterfaces)
        where TAttribute : Attribute
    {
        // The type comes before its interfaces, so when names clash the key is its own
        // PropertyInfo. Same-named properties from interfaces add their attributes to that entry,
        // with one attribute read per property.
        return (includeInterfaces ? type.GetInterfaces().Prepend(type) : [type])
            .SelectMany(t => t.GetProperties())
            .Select(p => (p, attr: p.GetCustomAttribute<TAttribute>()))
            .Where(x => x.attr != null)
            .GroupBy(x => x.p.Name, x => x, (_, g) => g.ToArray())
            .ToDictionary(g => g[0].p, static g => g.Select(x => x.attr!).ToArray());
    }
}
