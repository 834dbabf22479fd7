/*
 * JSON data objects describing a script's parameters, plots, sources and numeric ranges, written
 * with snake_case property names. Polymorphic type discriminators are declared at two levels:
 * ScriptAttributeDto lists NumericRange, and ScriptDescriptorDto lists Plot, ScriptParameter and
 * Source. Each JsonMigrate override calls its base first and then runs the generic JsonMigrate for
 * its own type, so migration steps go from the root type down to the concrete one. Every
 * Migrations array here is empty.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Prilarel.Core;
using Prilarel.Model.Shared;

namespace Prilarel.Python.Scripts.Api
{
    [GeneratorIgnore]
    [JsonDerivedType(typeof(ScriptNumericRangeDto), "NumericRange")]
    public abstract class ScriptAttributeDto : IHasJsonVersionId, IJsonMigratable<ScriptAttributeDto>
    {
        [JsonPropertyName("json_version_id")]
        public long JsonVersionId { get; set; } = IHasJsonVersionId.InitialVersionId;

        public virtual ScriptAttributeDto JsonMigrate(long maxJsonVersionId = long.MaxValue)
            => this;
    }

    [GeneratorIgnore]
    [JsonDerivedType(typeof(ScriptPlotDto), "Plot")]
    [JsonDerivedType(typeof(ScriptParameterDto), "ScriptParameter")]
    [JsonDerivedType(typeof(ScriptSourceDto), "Source")]
    public abstract class ScriptDescriptorDto : ScriptAttributeDto, IHasJsonMigrations<ScriptDescriptorDto>
    {
        public static JsonMigration<ScriptDescriptorDto>[] Migrations { get; }
            = Array.Empty<JsonMigration<ScriptDescriptorDto>>();

        [JsonPropertyName("_clr_name")]
        public required string PropertyName { get; set; }

        [JsonPropertyName("property_type")]
        public required string PropertyType { get; set; }
        
        public override ScriptDescriptorDto JsonMigrate(long maxJsonVersionId = long.MaxValue)
        {
            base.JsonMigrate(maxJsonVersionId);
            // The base step runs first, then the descriptor-level step runs on this same instance.
            return this.JsonMigrate<ScriptDescriptorDto>(maxJsonVersionId);
        }
    }

    [GeneratorIgnore]
    public sealed class ScriptNumericRangeDto : ScriptAttributeDto, IHasJsonMigrations<ScriptNumericRangeDto>
    {
        public override ScriptAttributeDto JsonMigrate(long maxJsonVersionId = long.MaxValue)
        {
            base.JsonMigrate(maxJsonVersionId);
            return this.JsonMigrate<ScriptNumericRangeDto>(maxJsonVersionId);
        }
        public static JsonMigration<ScriptNumericRangeDto>[] Migrations { get; }
            = Array.Empty<JsonMigration<ScriptNumericRangeDto>>();

        [JsonPropertyName("step")]
        public double Step { get; set; } = 1;

        [JsonPropertyName("min_value")]
        public double MinValue { get; set; } = 0;

        /// <summary>
        /// When the JSON omits these fields, the initializers give a range from 0 to int.MaxValue
        /// (2147483647) in steps of 1.
        /// </summary>
        [JsonPropertyName("max_value")]
        public double MaxValue { get; set; } = int.MaxValue;
    }

    [GeneratorIgnore]
    public sealed class ScriptParameterDto : ScriptDescriptorDto, IHasJsonMigrations<ScriptParameterDto>
    {
        public override ScriptDescriptorDto JsonMigrate(long maxJsonVersionId = long.MaxValue)
        {
            base.JsonMigrate(maxJsonVersionId);
            return this.JsonMigrate<ScriptParameterDto>(maxJsonVersionId);
        }

        public static JsonMigration<ScriptParameterDto>[] Migrations { get; }
            = Array.Empty<JsonMigration<ScriptParameterDto>>();

        [JsonPropertyName("group_name")]
        public string? GroupName { get; set; }

        [JsonPropertyName("description")]
        public string? Description { get; set; }

        [JsonPropertyName("parameter_name")]
        public required string ParameterName { get; set; }

        /// <summary>
        /// Nullable so that a missing value stays distinct from false.
        /// </summary>
        [JsonPropertyName("show_in_signature")]
        public bool? ShowInSignature { get; set; }

        /// <summary>
        /// Nullable so that a missing order stays distinct from 0.
        /// </summary>
        [JsonPropertyName("order")]
        public int? Order { get; set; }

        /// <summary>
        /// Null when the parameter has no numeric range.
        /// </summary>
        [JsonPropertyName("numeric_range")]
        public ScriptNumericRangeDto? NumericRange { get; set; }
    }

    [GeneratorIgnore]
    public sealed class ScriptPlotDto : ScriptDescriptorDto, IHasJsonMigrations<ScriptPlotDto>
    {
        public static JsonMigration<ScriptPlotDto>[] Migrations { get; }
            = Array.Empty<JsonMigration<ScriptPlotDto>>();

        [JsonPropertyName("plot_name")]
        public required string PlotName { get; set; }

        public override ScriptDescriptorDto JsonMigrate(long maxJsonVersionId = long.MaxValue)
        {
            base.JsonMigrate(maxJsonVersionId);
            return this.JsonMigrate<ScriptPlotDto>(maxJsonVersionId);
        }
    }

    [GeneratorIgnore]
    public sealed class ScriptSourceDto : ScriptDescriptorDto, IHasJsonMigrations<ScriptSourceDto>
    {
        /// <summary>
        /// Returns ScriptSourceDto through a covariant override, while the plot and parameter
        /// overrides return ScriptDescriptorDto.
        /// </summary>
        public override ScriptSourceDto JsonMigrate(long maxJsonVersionId = long.MaxValue)
        {
            base.JsonMigrate(maxJsonVersionId);
            return this.JsonMigrate<ScriptSourceDto>(maxJsonVersionId);
        }

        public static JsonMigration<ScriptSourceDto>[] Migrations { get; }
            = Array.Empty<JsonMigration<ScriptSourceDto>>();

        [JsonPropertyName("source_name")]
        public required string SourceName { get; set; }
    }
}
