/*
 * Indicator script details: adds a display name to the base details, and runs the base JSON
 * migrations before applying this type's own migration list, which is empty.
 */
using System.Text.Json.Serialization;
using Prilarel.Core;
using Prilarel.Model.Shared;

namespace Prilarel.Python.Scripts.Api.Metadata.ScriptDetails;

[GeneratorIgnore]
public class IndicatorDetailsDto : ScriptDetailsDto, IHasJsonMigrations<IndicatorDetailsDto>
{
    public static JsonMigration<IndicatorDetailsDto>[] Migrations => [];

    public override IndicatorDetailsDto JsonMigrate(long maxJsonVersionId = long.MaxValue)
    {
        // Runs the base class's migrations first, passing the same version cap, before this type's
        // own.
        base.JsonMigrate(maxJsonVersionId);
        return JsonVersionedExtensions.JsonMigrate<IndicatorDetailsDto>(this, maxJsonVersionId);
    }
    
    [JsonPropertyName("display_name")]
    public string DisplayName { get; set; } = "";
}
