using System.IO;

namespace Prilarel.Model.Shared;

public static class StreamExtensions
{
	public static void ForceFlushToDisk(this BinaryWriter binaryWriter)
	{
		ArgumentNullException.ThrowIfNull(binaryWriter);

		// Ensure all buffered data is written to the stream
		binaryWriter.Flush();

		// Access the underlying stream and force flush to disk
		if (binaryWriter.BaseStream is FileStream fileStream)
		{
			// Also asks the OS to write its buffers to the device; other stream types get only the
			// managed flush.
			fileStream.Flush(flushToDisk: true);
		}
	}
}
