/*
 * Base script details, serialized polymorphically by System.Text.Json with an IndicatorDetails or
 * DrawingDetails discriminator naming the subclass, and migrated through its parent before its own
 * empty migration list.
 */
using System.Text.Json.Serialization;
using Prilarel.Core;
using Prilarel.Model.Shared;

namespace Prilarel.Python.Scripts.Api.Metadata.ScriptDetails;

[GeneratorIgnore]
[JsonDerivedType(typeof(IndicatorDetailsDto), "IndicatorDetails")]
[JsonDerivedType(typeof(DrawingDetailsDto), "DrawingDetails")]
public class ScriptDetailsDto : ScriptAttributeDto, IHasJsonMigrations<ScriptDetailsDto>
{
    public static JsonMigration<ScriptDetailsDto>[] Migrations => [];
    
    public override ScriptDetailsDto JsonMigrate(long maxJsonVersionId = long.MaxValue)
    {
        // Runs the parent's migrations first, with the same version cap.
        base.JsonMigrate(maxJsonVersionId);
        return JsonVersionedExtensions.JsonMigrate<ScriptDetailsDto>(this, maxJsonVersionId);
    }
}
