namespace Prilarel.Core.Models.Options;

/// <summary>
/// Contains values concerning the volume of calls or puts involved
///     in a specific bar of an option contract or at a specific price level (for series).
/// </summary>
[GeneratorIgnore]
public record OptionsInfo
{
	#region Fields
	#endregion
	#region Properties
	public double Volume            { get; set; }
	/// <summary>
	/// NaN marks a figure not yet supplied; only Volume starts at zero.
	/// </summary>
	public double OpenInterest      { get; set; } = Double.NaN;
	public double Gamma             { get; set; } = Double.NaN;
	public double VolumeGamma       { get; set; } = Double.NaN;
	public double OpenInterestGamma { get; set; } = Double.NaN;
	#endregion
}
