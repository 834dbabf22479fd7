namespace Prilarel.Core;

/// <summary>
/// A bool that can be left unset: the default value is Null.
/// </summary>
public enum NullableBool
{
	Null,
	True,
	False
}
