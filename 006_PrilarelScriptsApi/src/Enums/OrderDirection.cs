/*
 * Side of a position or trade: long or short.
 */
namespace Prilarel.Scripts.Api.Enums;

public enum OrderDirection
{
    Long,
    Short
}
