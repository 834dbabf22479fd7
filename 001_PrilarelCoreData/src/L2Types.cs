namespace Prilarel.Core.Data;

public interface IL2Quote;

public interface IL2QuoteUpdates;

public interface IDom;

public enum L2QuoteAction
{
}

/// <summary>
/// Bid is 0 and Ask is 1, the same as TickType.
/// </summary>
public enum L2TickType
{
    Bid,
    Ask
}

public enum TickType
{
    Bid,
    Ask
}
