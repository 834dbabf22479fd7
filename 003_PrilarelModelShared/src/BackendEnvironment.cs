/*
 * Resolves which backend the process talks to. The first read of Current looks for an
 * "Environment" entry among the executing assembly's AssemblyMetadata attributes. It parses that
 * entry case-insensitively into BackendEnvironmentType and falls back to Development when the
 * entry is absent or unparsable. The chosen type then selects a fixed API URL and region, and the
 * constructor derives a short display name from it. The instance is cached in a static field, so
 * later reads return that same object.
 */
using System.Reflection;

namespace Prilarel.Model.Shared;

[Obfuscation(Exclude = true, ApplyToMembers = true)]
public sealed class BackendEnvironment
{
    private static BackendEnvironment? _current;
    public string Name { get; }
    public string ApiUrl { get; }
    public string RegionName { get; }
    public BackendEnvironmentType Type { get; }

    public static BackendEnvironment Current => _current ??= GetCurrentEnvironment();

    private BackendEnvironment(BackendEnvironmentType type, string apiUrl, string regionName)
    {
        Type = type;
        ApiUrl = apiUrl;
        RegionName = regionName;
        Name = GetEnvironmentName(Type);
    }

    private static string GetEnvironmentName(BackendEnvironmentType backendEnvironmentType) => backendEnvironmentType switch
    {
        BackendEnvironmentType.Development => "dev",
        BackendEnvironmentType.Staging => "staging",
        BackendEnvironmentType.Production => "prod",
        _ => throw new NotSupportedException()
    };

    private static BackendEnvironment GetCurrentEnvironment()
    {
        var environment = BackendEnvironmentType.Development;
        // ToDictionary throws if two metadata attributes share the same key.
        var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes<AssemblyMetadataAttribute>().ToDictionary(x => x.Key, x => x.Value);

        // For example, "staging" and "Staging" both yield Staging, while "qa" fails to parse and
        // leaves Development in place.
        if (attributes.TryGetValue("Environment", out var value) &&
            Enum.TryParse<BackendEnvironmentType>(value, true, out var parsed))
            environment = parsed;

        return environment switch
        {
            BackendEnvironmentType.Development => new BackendEnvironment(
                BackendEnvironmentType.Development,
                "https://api-dev.trading-backend.example/v2",
                "eu-central-1"),
            BackendEnvironmentType.Staging => new BackendEnvironment(
                BackendEnvironmentType.Staging,
                "https://api-staging.trading-backend.example/v2",
                "eu-central-1"),
            BackendEnvironmentType.Production => new BackendEnvironment(
                BackendEnvironmentType.Production,
                "https://api.trading-backend.example/v2",
                "eu-central-1"),
            _ => throw new NotSupportedException()
        };
    }
}
