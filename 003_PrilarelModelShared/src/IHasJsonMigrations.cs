/*
 * Lets a versioned type supply its own static migration list, with the latest version id derived
 * per implementing type by JsonVersionedExtensions.GetLatestVersionId.
 */
namespace Prilarel.Model.Shared;

public interface IHasJsonMigrations<TThis> where TThis : IHasJsonVersionId, IHasJsonMigrations<TThis>
{
    static abstract JsonMigration<TThis>[] Migrations { get; }

    static virtual long LatestJsonVersionId { get; } = JsonVersionedExtensions.GetLatestVersionId<TThis>();
}
