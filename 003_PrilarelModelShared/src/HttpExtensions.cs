/*
 * Provides synchronous file download and query-string building helpers.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net.Http;
using System.Web;

namespace Prilarel.Model.Shared;

public static class HttpExtensions
{
	public static void DownloadFile(this HttpClient client, Uri uri, string fileName)
	{
		// .Result blocks until the stream is available; FileMode.CreateNew throws IOException if
		// fileName already exists.
		using (Stream stream = client.GetStreamAsync(uri).Result)
		{
			using FileStream fileStream = new FileStream(fileName, FileMode.CreateNew);
			stream.CopyTo(fileStream);
		}
	}

	public static string ToQueryString(this NameValueCollection nameValueCollection)
	{
		ArgumentNullException.ThrowIfNull(nameValueCollection, nameof(nameValueCollection));
		// ParseQueryString on an empty string gives a collection whose ToString writes URL-encoded
		// key=value pairs joined by &.
		NameValueCollection query = HttpUtility.ParseQueryString(string.Empty);
		query.Add(nameValueCollection);
		return query.ToString();
	}
}
