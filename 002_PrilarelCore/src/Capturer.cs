using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Prilarel.Core;

/// <summary>
/// Increment the capture count until all capturers are disposed.
///
/// May be used to mark a value as unchangeable.  I.e. it is captured by
///		some other object as a non-mutable value.
/// 
/// </summary>
[SuppressMessage("Usage", "CA1001:Types that own disposable fields should be disposable")]
[GeneratorIgnore]
public sealed class Capturer
{
	#region Fields

	private int     _captureCount   = 0;

	#endregion

	#region Properties

	/// <summary>
	/// Volatile read so a count changed through Interlocked on another thread is seen.
	/// </summary>
	public bool     IsCaptured  => Volatile.Read(in _captureCount) != 0;

	#endregion
	#region Methods

	/// <summary>
	/// Each call adds one; IsCaptured stays true until every returned Releaser is disposed. A Releaser
	/// disposed again lowers the count no further.
	/// </summary>
	public Releaser Capture()
	{
		Increment();
		return new Releaser(Decrement);
	}

	private void Increment() => Interlocked.Increment(ref _captureCount);
	private void Decrement() => Interlocked.Decrement(ref _captureCount);
	#endregion
}
