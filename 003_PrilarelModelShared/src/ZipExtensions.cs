using System.IO;
using System.IO.Compression;

namespace Prilarel.Model.Shared;

public static class ZipExtensions
{
	/// <summary>
	/// The writer and entry stream are disposed before the method returns, so the entry's content
	/// is complete by then.
	/// </summary>
	public static ZipArchiveEntry CreateEntryFromByteArray(this ZipArchive zipArchive, byte[] bytes, string entryName)
	{
		ArgumentNullException.ThrowIfNull(zipArchive);

		var entry = zipArchive.CreateEntry(entryName);
		using var stream = entry.Open();
		using var writer = new BinaryWriter(stream);
		writer.Write(bytes, 0, bytes.Length);
		
		return entry;
	}

	/// <summary>
	/// Takes only top-level files; subfolders are not included. Entry names use the OS path
	/// separator.
	/// </summary>
	public static void CreateEntryFromDirectory(this ZipArchive zipArchive, string sourceDirectoryName, string entryName)
	{
		foreach (var file in Directory.GetFiles(sourceDirectoryName))
		{
			var fileName = Path.GetFileName(file);
			zipArchive.CreateEntryFromFile(file, Path.Combine(entryName, fileName));
		}
	}

	public static void CreateEntriesFromEnumeratedFiles(this ZipArchive zipArchive,
		string searchPattern,
		string sourceDirectoryPath,
		string entryDirectoryName,
		SearchOption searchOption,
		Func<string, bool>? fileValidator = default)
	{
		var files = Directory.EnumerateFiles(sourceDirectoryPath, searchPattern, searchOption);
		// With no validator, every matched file is taken.
		var validFiles = files.Where(f => fileValidator?.Invoke(f) ?? true);

		foreach (var filePath in validFiles)
		{
			var relativePath = Path.GetRelativePath(sourceDirectoryPath, filePath);
			var entryName = Path.Combine(entryDirectoryName, relativePath);

			// this file might already be opened by the system, correctly handling the file (copying) is a bit trickier
			if (IsFileInUse(filePath))
			{
				// GetTempFileName creates an empty file, which is why the copy must overwrite.
				var tempPath = Path.GetTempFileName();
				File.Copy(filePath, tempPath, true);
				zipArchive.CreateEntryFromFile(tempPath, entryName);
				File.Delete(tempPath);
			}
			else
			{
				zipArchive.CreateEntryFromFile(filePath, entryName);
			}
		}
	}
	
	/// <summary>
	/// Creates a destination directory (if is does not exist) and extracts the <see cref="ZipArchiveEntry"/> to that directory.
	/// </summary>
	public static void ExtractToDirectory(this ZipArchiveEntry zipArchiveEntry, string directoryPath, bool overwrite = true)
	{
		// Full paths resolve ".." segments before the prefix check.
		var folderPath = Path.GetFullPath(directoryPath);
		var destinationFilePath = Path.GetFullPath(Path.Combine(folderPath, zipArchiveEntry.FullName));
		// An entry whose name leads out of the folder (".." segments, a rooted path) is refused.
		if (!destinationFilePath.StartsWith(Path.EndsInDirectorySeparator(folderPath) ? folderPath : folderPath + Path.DirectorySeparatorChar, StringComparison.Ordinal))
			throw new IOException($"Zip entry \"{zipArchiveEntry.FullName}\" lies outside \"{directoryPath}\".");
		zipArchiveEntry.ExtractToNestedFile(destinationFilePath, overwrite);
	}
	
	/// <summary>
	/// Creates a destination directories (if is they do not exist) and extracts the <see cref="ZipArchiveEntry"/> to the provided path.
	/// </summary>
	public static void ExtractToNestedFile(this ZipArchiveEntry zipArchiveEntry, string destinationFileName, bool overwrite = true)
	{
		// A bare file name has no folder part and is extracted to the working folder.
		var directoryPath = Path.GetDirectoryName(destinationFileName);
		if (!string.IsNullOrEmpty(directoryPath)) Directory.CreateDirectory(directoryPath);
		// With overwrite false, an existing file is skipped without an error.
		if (overwrite || !File.Exists(destinationFileName))
		{
			zipArchiveEntry.ExtractToFile(destinationFileName, overwrite);
		}
	}

	/// <summary>
	/// Any IOException on an exclusive read open counts as the file being in use.
	/// </summary>
	private static bool IsFileInUse(string filePath)
	{
		try
		{
			using (new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
			{ }

			return false;
		}
		catch (IOException)
		{
			return true;
		}
	}
}
