/*
 * JSON template kinds; ExtendedStrategy is the only member, with value 0.
 */
namespace Prilarel.Model.Shared;

public enum JsonTemplateType
{
    ExtendedStrategy
}
