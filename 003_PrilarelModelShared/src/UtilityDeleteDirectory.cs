/*
 * Removes a directory tree in two passes under one static lock: first every file at every depth,
 * then the emptied directories from the deepest upward.
 */
using System.IO;

namespace Prilarel.Model.Shared;

public static class UtilityDeleteDirectory
{
    private static readonly object _lock = new();

    public static void Delete(string targetDirectory)
    {
        // Concurrent calls wait on the shared lock, so two deletions started here never
        // interleave.
        lock (_lock)
        {
            // A missing directory is a no-op.
            if (!Directory.Exists(targetDirectory)) return;

            DeleteFiles(targetDirectory);
            DeleteDirectories(targetDirectory);
        }
    }

    private static void DeleteDirectories(string targetDirectory)
    {
        if (!Directory.Exists(targetDirectory)) return;

        var directories = Directory.GetDirectories(targetDirectory);
        // Directory.Delete with recursive false needs an empty directory, so subdirectories are
        // removed first; DeleteFiles has already cleared the files.
        if (directories.Length == 0)
            Directory.Delete(targetDirectory, recursive: false);
        else
        {
            foreach (var directory in directories)
                DeleteDirectories(directory);
            Directory.Delete(targetDirectory, recursive: false);
        }
    }

    private static void DeleteFiles(string targetDirectory)
    {
        var files = Directory.GetFiles(targetDirectory);
        foreach (var file in files)
        {
            // Resetting attributes clears read-only flags, which would otherwise make File.Delete
            // fail.
            File.SetAttributes(file, FileAttributes.Normal);
            File.Delete(file);
        }

        var directories = Directory.GetDirectories(targetDirectory);
        foreach (var directory in directories)
        {
            DeleteFiles(directory);
        }
    }
}
