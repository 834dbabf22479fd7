/*
 * Script identity: name, short name, optional description, metadata and product code aliases.
 */
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Scripts.Api.Interfaces;

public interface IMetadata
{
    string Name { get; }
    string ShortName { get; }
    string? Description { get; }
    Metadata Metadata { get; }
    string[] ProductCodeAliases { get; }
}
