/*
 * Keeps one log per LogFileType, each held in memory and in a text file whose entries hold eight
 * fields split by FIELD_DELIMITER. OpenLogs creates the logs, and each constructor runs Open,
 * which opens an append writer and loads the file's entries. WriteMessage drops duplicates, then
 * adds each new message to the ordered list, the per-resource lists and the hash cache, and
 * appends it to the file at once. RemoveMessage and ClearLog(resourceId) change memory only; Close
 * rewrites the whole file from memory. LogIterator walks a live per-resource list through copies
 * taken under the log's shared lock.
 */
using System.Collections.Concurrent;
using System.Globalization;

namespace Prilarel.Model.Shared
{
    public class LogFile
    {
        private const string FIELD_DELIMITER = "<!@!>";

        /// <summary>
        /// Filled by OpenLogs; the static accessors below throw KeyNotFoundException for a type
        /// until it has run.
        /// </summary>
        private static readonly ConcurrentDictionary<LogFileType, LogFile> _files = new();
 
        /// <summary>
        /// Guards the message collections and the writer. It is also handed to each LogIterator, so
        /// copies of a per-resource list are taken under it.
        /// </summary>
        private readonly object _lock = new();
        /// <summary>
        /// Maps the hash of a message's fields to the message last stored under that hash, for
        /// duplicate checks.
        /// </summary>
        private readonly ConcurrentDictionary<int, LogMessage> _messageCache = new();
        private readonly List<LogMessage> _messages = [];
        /// <summary>
        /// Per-resource lists. Iterators share these List objects, and ClearLog(resourceId) empties
        /// one in place, which the iterators see.
        /// </summary>
        private readonly ConcurrentDictionary<int, List<LogMessage>> _messagesBy = new();
        private readonly string _logFilePath;
		private StreamWriter? _logStreamWriter;
        /// <summary>
        /// Size limit used by Open: 10 * 1024 * 1024 = 10,485,760 bytes.
        /// </summary>
        private const int _maxSizeInMb = 10;

        [Obsolete("This method is a simple wrapper and will be taken out. Replace with inner call logic as is reasonable")]
        public static LogFile AlertLog => _files[LogFileType.Alert];
        [Obsolete("This method is a simple wrapper and will be taken out. Replace with inner call logic as is reasonable")]
        public static LogFile BrokerLog => _files[LogFileType.Broker];

        [Obsolete("This method is a simple wrapper and will be taken out. Replace with inner call logic as is reasonable")]
        public static LogFile DataLog => _files[LogFileType.Data];

        [Obsolete("This method is a simple wrapper and will be taken out. Replace with inner call logic as is reasonable")]
        public static LogFile JournalLog => _files[LogFileType.Journal];

        [Obsolete("This method is a simple wrapper and will be taken out. Replace with inner call logic as is reasonable")]
        public static LogFile NewsLog => _files[LogFileType.News];

        [Obsolete("This method is a simple wrapper and will be taken out. Replace with inner call logic as is reasonable")]
        public static LogFile RssLog => _files[LogFileType.Rss];


        public static IReadOnlyDictionary<LogFileType, LogFile> Files => _files;

        public static IEnumerable<LogFile> AllLogFiles => _files.Values;

        public LogFile(string logFolderPath, string logName)
        {
            _logFilePath = Path.Combine(logFolderPath, logName);
            Open();
        }

        /// <summary>
        /// Rss and News are emptied first, so Close rewrites their files empty, and the other logs
        /// are rewritten from memory. Throws if OpenLogs has not filled those entries.
        /// </summary>
        public static void CloseLogs()
        {
            _files[LogFileType.Rss].ClearLog();
            _files[LogFileType.News].ClearLog();
            foreach (var log in _files.Values)
            {
                log.Close();
            }
        }

        /// <summary>
        /// ResourceId, MessageType and IsRead are left out, so the same text at the same tick for
        /// two resources counts as a duplicate. string.GetHashCode can differ between processes,
        /// and hashes are never written to the file but recomputed when read.
        /// </summary>
        private static int GetHashCode(LogMessage logMessage)
        {
            return (logMessage.UtcDateTime.Ticks + FIELD_DELIMITER +
                    logMessage.Symbol + FIELD_DELIMITER + logMessage.Title + FIELD_DELIMITER +
                    logMessage.Message + FIELD_DELIMITER + logMessage.Source).GetHashCode();
        }

        /// <summary>
        /// A duplicate has the hash and the hashed fields of a cached message; distinct messages can
        /// share a hash.
        /// </summary>
        private static bool IsDuplicate(ConcurrentDictionary<int, LogMessage> messageCache, LogMessage logMessage)
        {
            return messageCache.TryGetValue(logMessage.HashCode, out var cached) && cached.UtcDateTime == logMessage.UtcDateTime &&
                   cached.Symbol == logMessage.Symbol && cached.Title == logMessage.Title &&
                   cached.Message == logMessage.Message && cached.Source == logMessage.Source;
        }

        public static void OpenLogs(string logFolderPath)
        {
            // Each type gets '{type}.log' in the folder, such as Alert.log, replacing any log
            // already stored for that type.
            foreach (LogFileType type in Enum.GetValues(typeof(LogFileType)))
            {
                _files[type] = new LogFile(logFolderPath, $"{type}.log");
            }
        }

        private static void UpdateLog(string path, List<LogMessage> logMessages)
        {
            // FileMode.Create truncates, so the file ends up holding exactly the given messages in
            // order.
            using var stream = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite));
            for (var i = 0; i < logMessages.Count; i++)
            {
                WriteLogMessage(logMessages[i], stream);
            }
        }

        private static void WriteLogMessage(LogMessage logMessage, StreamWriter writer)
        {
            writer.WriteLine($"{logMessage.ResourceId}{FIELD_DELIMITER}{logMessage.UtcDateTime.Ticks}{FIELD_DELIMITER}" +
                             $"{logMessage.MessageType}{FIELD_DELIMITER}{logMessage.Title}{FIELD_DELIMITER}" +
                             $"{logMessage.Message}{FIELD_DELIMITER}{logMessage.Symbol}{FIELD_DELIMITER}" +
                             $"{logMessage.Source}{FIELD_DELIMITER}{logMessage.IsRead}");
            // Flushed per message so the file is current after each write.
            writer.Flush();
        }

        /// <summary>
        /// Empties the log in memory and truncates its file by reopening the writer with
        /// FileMode.Create.
        /// </summary>
        public void ClearLog()
        {
            lock (_lock)
            {
                _messages.Clear();
                _messageCache.Clear();
                _messagesBy.Clear();
                _logStreamWriter?.Close();
                _logStreamWriter = new StreamWriter(new FileStream(_logFilePath, FileMode.Create, FileAccess.Write,
                    FileShare.ReadWrite));
            }
        }

        /// <summary>
        /// Works in memory only. The resource's list is emptied in place, its messages leave the
        /// ordered list and the hash cache, and the file keeps them until Close rewrites it.
        /// </summary>
        public void ClearLog(int resourceId)
        {
            lock (_lock)
            {
                if (_messagesBy.TryGetValue(resourceId, out var messages))
                {
                    messages.Clear();
                }

                for (var i = 0; i < _messages.Count; ++i)
                {
                    if (_messages[i].ResourceId != resourceId)
                    {
                        continue;
                    }
                    _messageCache.TryRemove(_messages[i].HashCode, out _);
                    // The i-- makes the loop look at the element that slid into the removed slot.
                    _messages.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// Rewriting the file from memory persists earlier removals before the writer is released.
        /// </summary>
        public void Close()
        {
            lock (_lock)
            {
                UpdateLog(_logFilePath, _messages);
				_messages.Clear();
                _messageCache.Clear();
                _messagesBy.Clear();
                _logStreamWriter?.Close();
            }
        }

        public LogIterator GetIterator(int resourceId)
        {
            InitMessages(resourceId);
            // The iterator shares the live list, so later writes for this resource become visible
            // through IsReady.
            return new(_messagesBy[resourceId], _lock);
        }

        public int GetMessageCount()
        {
            return _messages.Count;
        }

        public int GetMessageCount(int resourceId)
        {
            InitMessages(resourceId);
            return _messagesBy[resourceId].Count;
        }

        public void Open()
        {
            lock (_lock)
            {
                // A log whose writer is still set is taken as open and is not reloaded.
                if (_logStreamWriter != null)
                    return;

                var file = new FileInfo(_logFilePath);
                file.Refresh();
                // File.Exists is checked first because FileInfo.Length throws for a missing file.
                // At 10 MB or more, FileMode.Create empties the file before ReadMessages runs, so
                // its old entries are not loaded.
                var isLogFileLargerThan10Mb = File.Exists(_logFilePath) && file.Length >= _maxSizeInMb * 1024 * 1024;
                var fileMode = !isLogFileLargerThan10Mb ? FileMode.Append : FileMode.Create;
                _logStreamWriter = new StreamWriter(new FileStream(_logFilePath, fileMode, FileAccess.Write, FileShare.ReadWrite));
                ReadMessages(_logFilePath, _messages, _messagesBy, _messageCache);
            }
        }

        public LogMessage ReadMessage(int resourceId, int index)
        {
            InitMessages(resourceId);
            // Throws ArgumentOutOfRangeException for an index outside the resource's list.
            return _messagesBy[resourceId][index];
        }

        public LogMessage[] ReadMessages(int resourceId, string fullSymbol)
        {
            lock (_lock)
            {
                InitMessages(resourceId);
                var messages = new List<LogMessage>();
                var resourceMessages = _messagesBy[resourceId];
                for (var i = 0; i < resourceMessages.Count; ++i)
                {
                    // Exact, case-sensitive match on Symbol; the result is a copy in log order.
                    if (resourceMessages[i].Symbol == fullSymbol) messages.Add(resourceMessages[i]);
                }
                return messages.ToArray();
            }
        }

        public LogMessage[] ReadMessages(int resourceId)
        {
            lock (_lock)
            {
                InitMessages(resourceId);
                return _messagesBy[resourceId].ToArray();
            }
        }

        public void RemoveMessage(LogMessage logMessage)
        {
            lock (_lock)
            {
                _messages.Remove(logMessage);
                // Throws KeyNotFoundException if the resource has no list yet. The hash is
                // recomputed from the fields and matches the stored HashCode while those fields
                // are unchanged.
                _messagesBy[logMessage.ResourceId].Remove(logMessage);
                _messageCache.TryRemove(GetHashCode(logMessage), out _);
            }
        }

        public void WriteMessage(int resourceId, string symbol, LogMessageType logMessageType, string message, string title = "", string source = "", DateTime? utcDateTime = null, bool showDialogBox = false)
        {
			try
			{
				var logMessage = new LogMessage
				{
					ResourceId = resourceId,
					Symbol = symbol,
					MessageType = logMessageType,
					UtcDateTime = utcDateTime ?? DateTime.UtcNow,
					Message = message,
					Title = title,
					Source = source
				};

				// Show the message in a dialog box.
				if (showDialogBox)
				{
					// The box is shown before the duplicate check, so a duplicate message still
					// shows it.
					ViewDelegates.ShowNonModalMessageBox?.Invoke(message, title);
				}

				lock (_lock)
				{
					logMessage.HashCode = GetHashCode(logMessage);
					if (IsDuplicate(_messageCache, logMessage))
						return; // Log message already contains this message.
					InitMessages(resourceId);
					_messages.Add(logMessage);
					_messagesBy[resourceId].Add(logMessage);
					_messageCache[logMessage.HashCode] = logMessage;

					// With no writer the message is kept in memory and reaches the file only when
					// Close rewrites it.
					if (_logStreamWriter != null)
						WriteLogMessage(logMessage, _logStreamWriter); //Write the message to the log.
				}
			}
			catch
			{
                // Generic catch to handle null references caused by
                // inconsistent _logStreamWriter init-null-open-null access pattern.
                // The dropped writer is closed; a failure to flush it is ignored as well.
                try { _logStreamWriter?.Dispose(); } catch { }
                // Any failure in this method, the dialog handler's included, stops file appends
                // until Open finds the writer null and reopens it. That reload skips messages
                // already in memory through the duplicate check.
                _logStreamWriter = null;
			}
		}

        private void InitMessages(int resourceId)
        {
            if (!_messagesBy.ContainsKey(resourceId))
                _messagesBy[resourceId] = new();
        }

        private void ReadMessages(string logFile, List<LogMessage> messages, ConcurrentDictionary<int, List<LogMessage>> messageBy, ConcurrentDictionary<int, LogMessage> messageCache)
        {
            try
            {
                // OpenOrCreate gives an empty file when none exists.
                using var reader = new StreamReader(new FileStream(logFile, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite));
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine() ?? throw new Exception("End of file exception");
                    // Fields come in the order WriteLogMessage writes them: resource, ticks, type,
                    // title, message, symbol, source and read flag. For the join below, a message
                    // 'a', line break, 'b' splits into 5 fields on its first line, and adding the
                    // next line gives 8.
                    var data = line.Split([FIELD_DELIMITER], StringSplitOptions.None);
                    // A title or message with line breaks spans several lines, joined back here.
                    while (data.Length < 8 && !reader.EndOfStream)
                        data = (line += Environment.NewLine + reader.ReadLine()).Split([FIELD_DELIMITER], StringSplitOptions.None);

                    // Stops at the first entry without exactly 8 fields and keeps the messages read
                    // so far. Entries written by WriteLogMessage have 8 fields.
                    if (data.Length != 8) // New log messages includes the source.
                    {
                        break;
                    }
                    // A bad number, enum name or flag throws into the catch below, and messages
                    // read before it stay loaded.
                    var logMessage = new LogMessage
                    {
                        ResourceId = Convert.ToInt32(data[0], CultureInfo.InvariantCulture),
                        UtcDateTime = new DateTime(Convert.ToInt64(data[1], CultureInfo.InvariantCulture), DateTimeKind.Utc),
                        MessageType = (LogMessageType)Enum.Parse(typeof(LogMessageType), data[2]),
                        Title = data[3],
                        Message = data[4],
                        Symbol = data[5],
                        Source = data[6],
                        IsRead = Convert.ToBoolean(data[7])
                    };

                    logMessage.HashCode = GetHashCode(logMessage);
                    if (IsDuplicate(messageCache, logMessage))
                        continue;   //Message has already been added, duplicates happen.

                    InitMessages(logMessage.ResourceId);
                    messages.Add(logMessage);
                    messageBy[logMessage.ResourceId].Add(logMessage);
                    messageCache[logMessage.HashCode] = logMessage;
                }
            }
            catch
            {
                try
                {
                    File.Delete(logFile); // Remove the corrupt log file.
                }
                catch
                {
                    // Ignored.
                }

            }
        }
    }

    /// <summary>
    /// Walks one resource's live list by index over a copy of it, refreshed whenever the list's
    /// count changes. Callers loop while IsReady, reading Current and then calling MoveNext.
    /// </summary>
    public class LogIterator
    {
        private readonly List<LogMessage> _messages;
        private int _index;
        private readonly object _lock;
        /// <summary>
        /// Copy of the list that Current reads from, so reads need no lock.
        /// </summary>
        private LogMessage[] _messageCache;

        public LogIterator(List<LogMessage> messages, object logLock)
        {
            _messages = messages;
            _lock = logLock;
            Reset();
        }

        /// <summary>
        /// Valid only while IsReady returns true; past the copy's end this throws
        /// IndexOutOfRangeException.
        /// </summary>
        public LogMessage Current => _messageCache[_index];
        public bool IsReady
        {
            get
            {
                // Only a change in count triggers a new copy. With 3 copied and the index at 3, a
                // fourth message makes IsReady copy again and return true with Current on it. A
                // removal followed by an addition keeps the count and the old copy.
                if (_messageCache.Length != _messages.Count)
                {
                    lock (_lock)
                    {
                        _messageCache = _messages.ToArray();
                    }
                }
                return _index < _messageCache.Length;
            }
        }

        public void MoveNext()
        {
            _index++;
        }

        /// <summary>
        /// Goes back to the first message with a fresh copy.
        /// </summary>
        public void Reset()
        {
            _index = 0;
            lock (_lock)
            {
                _messageCache = _messages.ToArray();
            }
        }
    }
}
