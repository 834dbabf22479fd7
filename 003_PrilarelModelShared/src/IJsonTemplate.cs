/*
 * Contract for named JSON templates; implementers may supply extra converters, none by default.
 */
using Newtonsoft.Json;

namespace Prilarel.Model.Shared;

public interface IJsonTemplate
{
    JsonTemplateType JsonTemplateType { get; }
    string TemplateName { get; set; }

    static virtual JsonConverter[] CustomConverters => Array.Empty<JsonConverter>();
}
