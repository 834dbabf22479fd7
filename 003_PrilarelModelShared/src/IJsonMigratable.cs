/*
 * Covariant contract whose JsonMigrate returns TThis; maxJsonVersionId defaults to long.MaxValue.
 */
namespace Prilarel.Model.Shared;

public interface IJsonMigratable<out TThis>
{
    TThis JsonMigrate(long maxJsonVersionId = long.MaxValue);
}
