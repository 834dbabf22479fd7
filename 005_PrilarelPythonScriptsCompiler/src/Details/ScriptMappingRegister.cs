using Mapster;
using Prilarel.Python.Scripts.Api;
using Prilarel.Python.Scripts.Api.Metadata.ScriptDetails;

namespace Prilarel.Python.ScriptsCompiler.Details;

/// <summary>
/// The explicit mappings from the DTOs read from Python to the types here, found by the Mapster
/// scan in CSharpScriptCompiler. The base mappings include the derived ones, so adapting a base
/// DTO gives the derived type of its runtime type.
/// </summary>
public sealed class ScriptMappingRegister : IRegister
{
    public void Register(TypeAdapterConfig config)
    {
        config.NewConfig<ScriptDescriptorDto, ScriptDescriptor>()
            .Include<ScriptParameterDto, ScriptParameter>()
            .Include<ScriptPlotDto, ScriptPlot>()
            .Include<ScriptSourceDto, ScriptSource>();
        config.NewConfig<ScriptParameterDto, ScriptParameter>();
        config.NewConfig<ScriptPlotDto, ScriptPlot>();
        config.NewConfig<ScriptSourceDto, ScriptSource>();
        config.NewConfig<ScriptNumericRangeDto, ScriptNumericRange>();

        config.NewConfig<ScriptDetailsDto, ScriptDetails>()
            .Include<IndicatorDetailsDto, IndicatorDetails>()
            .Include<DrawingDetailsDto, DrawingDetails>();
        config.NewConfig<IndicatorDetailsDto, IndicatorDetails>();
        config.NewConfig<DrawingDetailsDto, DrawingDetails>();
    }
}
