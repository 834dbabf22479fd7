using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;

namespace Prilarel.Scripts.Api.Models;

/// <summary>
/// Represents metadata information associated with the object.
/// </summary>
/// <remarks>The <see cref="Metadata"/> class encapsulates various properties that describe the object,
/// including its name, type, version, and other relevant information. rovides access to the script's metadata,
/// including its name, description, and resource identifier.</remarks>
public class Metadata
{
    /// <summary>
    /// Gets or sets the name of the property.
    /// </summary>
    public string Name { get; internal set; }

    /// <summary>
    /// Shorter name that is auto-generated from <see cref="Name"/>
    /// </summary>
    public string ShortName { get; internal set; }

    /// <summary>
    /// Gets or sets the description of the item.
    /// </summary>
    public string Description { get; internal set; }

    /// <summary>
    /// Gets the type of the object.
    /// </summary>
    public string Type { get; }

    /// <summary>
    /// Gets the name of the assembly.
    /// </summary>
    public string Assembly { get; }

    /// <summary>
    /// Gets the version information of the assembly.
    /// </summary>
    public string Version { get; }

    /// <summary>
    /// Gets the SDK resource local ID <see cref="CommunityScript.LocalId"/>.
    /// </summary>
    public int ResourceId { get; }

    /// <summary>
    /// Gets the SDK script version.
    /// </summary>
    public Version ScriptVersion { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Metadata"/> class.
    /// </summary>
    public Metadata()
    {
    }

    internal Metadata(object script)
    {
        // GetType returns the runtime type, so a derived script reports its own name, full name
        // and assembly.
        var type = script.GetType();
        var assembly = type.Assembly;
        var assemblyName = assembly.GetName();

        Name = type.Name;
        // ShortName keeps only the uppercase letters, so "MovingAverageCross" gives "MAC". A name
        // with no capitals gives an empty string.
        ShortName = new string(Name.Where(char.IsUpper).ToArray());
        Description = string.Empty;
        Type = type.FullName;
        Assembly = assemblyName.Name;
        Version = assemblyName.Version.ToString();
        ResourceId = GetResourceId(type);

        // ScriptVersion is read only from an assembly metadata entry keyed "ScriptVersion".
        // Without it the property stays null, and malformed text makes the Version constructor
        // throw.
        var scriptVersion = assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .FirstOrDefault(a => a.Key == "ScriptVersion")?.Value;

        if (!string.IsNullOrEmpty(scriptVersion))
            ScriptVersion = new Version(scriptVersion);
    }

    /// <summary>
    /// The same full type name always produces the same hash, seed and first draw, so the id is
    /// repeatable. Ids fall in 3000..9999 because the upper bound of Next is exclusive, and
    /// different types can share one.
    /// </summary>
    internal static int GetResourceId(Type type)
    {
        var bytes = System.Text.Encoding.UTF8.GetBytes(type.FullName);
        var hash = SHA256.HashData(bytes);

        var seed = BitConverter.ToInt32(hash, 0);
        var random = new Random(seed);

        return random.Next(3000, 10000);
    }
}
