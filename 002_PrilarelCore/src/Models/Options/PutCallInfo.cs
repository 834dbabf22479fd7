using Prilarel.Core.Enums;

namespace Prilarel.Core.Models.Options;

/// <summary>
/// A pairing of <see cref="OptionsInfo" /> for puts and calls.
/// </summary>
/// <param name="Put">Metadata about puts.</param>
/// <param name="Call">Metadata about calls.</param>
[GeneratorIgnore]
public record PutCallInfo
{
	#region Fields
	#endregion

	#region Properties
	/// <summary>
	/// Get-only, so both sides always exist, though their figures stay mutable.
	/// </summary>
	public OptionsInfo Put { get; } = new();
	public OptionsInfo Call { get; } = new();

	/// <summary>
	/// Any value other than Put selects Call.
	/// </summary>
	public OptionsInfo this[PutOrCall putOrCall] => putOrCall == PutOrCall.Put ? Put : Call; 
	#endregion
}
