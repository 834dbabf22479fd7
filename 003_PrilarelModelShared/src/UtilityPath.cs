/*
 * Helpers for the runtime folder, a file's base name, and removing characters the platform rejects
 * in paths.
 */
namespace Prilarel.Model.Shared;

using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

public static class UtilityPath
{
  public static string DotNetPath => RuntimeEnvironment.GetRuntimeDirectory();

  public static string GetFileNameWithoutExtension(string filePath)
  {
    var fileName = Path.GetFileName(filePath);
    // The first dot is used, so "archive.tar.gz" gives "archive".
    var extensionIndex = fileName.IndexOf('.');

    return extensionIndex == -1 ? fileName : fileName.Substring(0, extensionIndex);
  }

  public static string SanitizeFilePath(string path)
  {
    var illegalChars = Path.GetInvalidPathChars();

    // Only characters in the invalid-path set are removed; all others keep their order.
    return new string(path.Where(p => !illegalChars.Contains(p)).ToArray());
  }
}
