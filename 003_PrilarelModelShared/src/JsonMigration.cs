namespace Prilarel.Model.Shared;

public abstract class JsonMigration<TEntity> where TEntity : IHasJsonVersionId
{
    public long VersionId { get; }

    public abstract TEntity MigrateUp(TEntity entity);
}
