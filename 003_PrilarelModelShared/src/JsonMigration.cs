/*
 * A single migration step identified by VersionId; subclasses implement MigrateUp to return the
 * converted entity.
 */
namespace Prilarel.Model.Shared;

public abstract class JsonMigration<TEntity> where TEntity : IHasJsonVersionId
{
    public long VersionId { get; init; }

    public abstract TEntity MigrateUp(TEntity entity);
}
