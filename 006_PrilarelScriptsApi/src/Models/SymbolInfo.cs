/*
 * Immutable instrument identity; each instance gets its own perpetual contract settings by
 * default.
 */
using Prilarel.Core.Enums;
using Prilarel.Core.Models;

namespace Prilarel.Scripts.Api.Models;

public record SymbolInfo
{
    public InstrumentType InstrumentType { get; init; }
    public string SymbolCode { get; init; }
    public Exchange Exchange { get; init; }
    public ContractSettings Contract { get; init; } = new() { Type = ContractType.Perpetual };
}
