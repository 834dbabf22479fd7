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
            var maxJsonVersionId = TEntity.JsonMigrations.Max(migration => migration.VersionId);

            var pendingMigrations = TEntity.JsonMigrations.Where(migration => entity.JsonVersionId < migration.VersionId && migration.VersionId <= maxJsonVersionId);

            foreach (var migration in pendingMigrations)
            {
                migration.MigrationLogic(entity);

                entity.JsonVersionId = migration.VersionId;
            }
        }
    }
}
