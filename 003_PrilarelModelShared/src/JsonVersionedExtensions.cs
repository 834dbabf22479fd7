using System.Linq;

namespace Prilarel.Model.Shared
{
    public static class JsonVersionedExtensions
    {
        /// <summary>
        /// Runs each migration newer than the entity version in the order listed, and stamps the
        /// version after each so a failure keeps the last successful version.
        /// </summary>
        public static void RunJsonMigrations<TEntity>(this TEntity entity) where TEntity : IHasJsonVersionId, IHasJsonMigrations<TEntity>
        {
            // Max throws on an empty migration list, so every type using this needs at least one
            // migration.
            var maxJsonVersionId = TEntity.Migrations.Max(migration => migration.VersionId);

            JsonMigrate(entity, maxJsonVersionId);
        }

        /// <summary>
        /// Runs, in the order listed, each migration newer than the entity version and not past
        /// maxJsonVersionId, keeps the entity each one returns and stamps its version.
        /// </summary>
        public static TEntity JsonMigrate<TEntity>(this TEntity entity, long maxJsonVersionId) where TEntity : IHasJsonVersionId, IHasJsonMigrations<TEntity>
        {
            var pendingMigrations = TEntity.Migrations.Where(migration => entity.JsonVersionId < migration.VersionId && migration.VersionId <= maxJsonVersionId);

            foreach (var migration in pendingMigrations)
            {
                entity = migration.MigrateUp(entity);

                entity.JsonVersionId = migration.VersionId;
            }

            return entity;
        }

        /// <summary>
        /// The version of the newest migration, or the initial version when there is none.
        /// </summary>
        public static long GetLatestVersionId<TEntity>() where TEntity : IHasJsonVersionId, IHasJsonMigrations<TEntity>
            => TEntity.Migrations.Select(migration => migration.VersionId).Append(IHasJsonVersionId.InitialVersionId).Max();
    }
}
