/*
 * Rewrites an exception's stack-trace text by setting the private _stackTraceString field of
 * Exception through reflection. It can replace the text or add a line before or after the current
 * StackTrace. Each method returns the same exception, so calls chain.
 */
using System;
using System.Reflection;

namespace Prilarel.Model.Shared;

public static class ExceptionExtensions
{
	/// <summary>
	/// This is null when Exception has no such field, and each method then changes nothing.
	/// </summary>
	private static readonly FieldInfo _stackTraceString = typeof(Exception).GetField("_stackTraceString", BindingFlags.Instance | BindingFlags.NonPublic);

	public static TException SetStackTrace<TException>(this TException exception, string stackTrace) where TException : Exception
	{
		_stackTraceString?.SetValue(exception, stackTrace);
		return exception;
	}

	public static TException PrependLineToStackTrace<TException>(this TException exception, string stackTrace) where TException : Exception
	{
		_stackTraceString?.SetValue(exception, stackTrace + Environment.NewLine + exception.StackTrace);
		return exception;
	}

	public static TException AppendLineToStackTrace<TException>(this TException exception, string stackTrace) where TException : Exception
	{
		_stackTraceString?.SetValue(exception, exception.StackTrace + Environment.NewLine + stackTrace);
		return exception;
	}
}
