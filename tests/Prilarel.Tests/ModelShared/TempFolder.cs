namespace Prilarel.Tests.ModelShared;

/// <summary>
/// A fresh folder per test (xunit makes one instance per test and disposes it).
/// </summary>
public abstract class TempFolder : IDisposable
{
	protected string Folder { get; } = Directory.CreateTempSubdirectory("prilarel-tests-").FullName;

	protected string PathOf(params string[] parts) => Path.Combine([Folder, .. parts]);

	public void Dispose() => Directory.Delete(Folder, true);
}
