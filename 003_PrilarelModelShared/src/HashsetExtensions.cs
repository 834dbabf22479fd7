/*
 * Adds or removes each Type from a sequence one by one through ICollection; the destination
 * decides how duplicates and missing items behave.
 */
using System;
using System.Collections.Generic;

namespace Prilarel.Model.Shared;

public static class HashsetExtensions
{
	public static void AddRange(this ICollection<Type> destination, IEnumerable<Type> collection)
	{
		foreach (Type item in collection)
		{
			destination.Add(item);
		}
	}

	public static void RemoveRange(this ICollection<Type> destination, IEnumerable<Type> collection)
	{
		foreach (Type item in collection)
		{
			destination.Remove(item);
		}
	}
}
