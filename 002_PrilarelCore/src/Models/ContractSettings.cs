/*
 * A contract type with a year and month, held as plain settable values.
 */
using Prilarel.Core.Enums;

namespace Prilarel.Core.Models;

public record struct ContractSettings
{
	#region Properties
	public ContractType	Type    { get; set; }
	public int          Year    { get; set; }
	public int          Month   { get; set; }
	#endregion
}
