using System.Collections.ObjectModel;
using System.Reflection;
using Prilarel.Scripts.Api.Attributes;
using Prilarel.Scripts.Api.Bases;

namespace Prilarel.Scripts.Api
{
    /// <summary>
    /// The parameters of a script by property name: its public properties marked with
    /// <see cref="ParameterAttribute"/>, each with the value it held when these were built.
    /// </summary>
    public class Parameters : ReadOnlyDictionary<string, Parameter>
    {
        public Parameters(Script script)
            : base(script.GetType().GetProperties()
                .Where(property => property.IsDefined(typeof(ParameterAttribute)))
                .ToDictionary(property => property.Name, property => new Parameter(property, property.GetValue(script))))
        {
        }
    }

    /// <summary>
    /// One parameter of a script: the property and its value.
    /// </summary>
    public record Parameter(PropertyInfo Property, object Value);

    /// <summary>
    /// The parameter values of one optimization run.
    /// </summary>
    public class OptimizationParameters
    {
    }
}
