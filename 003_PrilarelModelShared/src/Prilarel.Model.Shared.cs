/*
 * Holds localized UI text, string conversion for XML-stored values, script export options and
 * thread-shared caches. UtilityUxLabels reads three XML files for one language into
 * case-insensitive dictionaries keyed by section id, a delimiter and item id, and sends enum terms
 * and script libraries from the same files to ApiScriptDb. UtilityXmlParser turns scalars and
 * delimited lists into text and back, and reads and writes XML files, the XmlDocument and
 * encrypted variants under one shared lock. ConcurrentCache checks for a value without locking and
 * builds a missing value under a lock on the backing store, with dictionary-backed and
 * array-backed variants.
 */
using ReentrantAsyncLock;
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Timers;
using System.Web;
using System.Xml;
using Prilarel.Core;
using Prilarel.Scripts.Api;
using Timer = System.Timers.Timer;

namespace Prilarel.Model.Shared
{
    public static class UtilityUxLabels
    {
        /// <summary>
        /// Joins section and item ids into one key, e.g. section "A" and item "B" give
        /// "A&lt;$&gt;B". Global words use an empty section, so their keys start with the
        /// delimiter.
        /// </summary>
        private const string DELIMITER = "<$>";

        /// <summary>
        /// Item titles by key. Initialize replaces this and the other three dictionaries with new
        /// instances rather than clearing them.
        /// </summary>
        private static Dictionary<string, string> _labels = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Text from each item's VALUE node, stored under the same key as its title.
        /// </summary>
        private static Dictionary<string, string> _toolTips = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Filled only from chart items' XAXIS nodes; _yAxis below is filled from their YAXIS
        /// nodes.
        /// </summary>
        private static Dictionary<string, string> _xAxis = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private static Dictionary<string, string> _yAxis = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static bool RightToLeft
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up the joined key and returns defaultLabel when it is missing. An exception thrown
        /// during the lookup yields an empty string, not the default.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static string GetLabelOrDefault(this IReadOnlyDictionary<string, string> labelDict, string sectionId, string itemId, string defaultLabel = "")
        {
            try
            {
                return labelDict.GetValueOrDefault(sectionId + DELIMITER + itemId, defaultLabel);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Same lookup, but the fallback is passed as a factory; GetTip uses this to fall back from
        /// a tooltip to a title lookup.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static string GetLabelOrDefault(this IReadOnlyDictionary<string, string> labelDict, string sectionId, string itemId, Func<string> defaultLabelFactory)
        {
            try
            {
                return labelDict.GetValueOrDefault(sectionId + DELIMITER + itemId, defaultLabelFactory);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// A missing key falls back to the item id itself, so the caller always gets some visible
        /// text.
        /// </summary>
        public static string GetLabel(string sectionId, string itemId)
        {
            return _labels.GetLabelOrDefault(sectionId, itemId, itemId);
        }

        /// <summary>
        /// Uses an empty section, which matches the keys that Initialize stores for GLOBAL_WORDS
        /// entries; a missing word yields an empty string.
        /// </summary>
        public static string GetLabel(string itemId)
        {
            return _labels.GetLabelOrDefault("", itemId);
        }

        /// <summary>
        /// An empty item id returns at once. Otherwise the tooltip is tried first, then the title
        /// under the same key, then an empty string.
        /// </summary>
        public static string GetTip(string sectionId, string itemId)
        {
            if (itemId == "") return "";

            return _toolTips.GetLabelOrDefault(sectionId, itemId, () => _labels.GetLabelOrDefault(sectionId, itemId, ""));
        }

        public static string GetXAxis(string sectionId, string itemId)
        {
            return _xAxis.GetLabelOrDefault(sectionId, itemId, "");
        }

        public static string GetYAxis(string sectionId, string itemId)
        {
            return _yAxis.GetLabelOrDefault(sectionId, itemId, "");
        }

        /// <summary>
        /// Clears ApiScriptDb and starts all four dictionaries empty, so nothing from an earlier
        /// language remains. XmlDocument.Load throws if any of the three files is missing. A
        /// section or item without an ID attribute, or an item without a TITLE or VALUE node,
        /// throws a NullReferenceException.
        /// </summary>
        public static void Initialize(string languagesPath, string languageName)
        {
            ApiScriptDb.Clear();

            _labels = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _toolTips = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _xAxis = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _yAxis = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // File order matters: grid, toolbar, chart and global entries use TryAdd, so the first
            // file to define a key wins. Control items use Add, so a control key already present
            // from any earlier entry throws.
            string[] xmlFiles = new[]
            {
                Path.Combine(languagesPath, languageName, "API.xml"),
                Path.Combine(languagesPath, languageName, "UserInterface.xml"),
                Path.Combine(languagesPath, languageName, "Connections.xml"),
            };

            foreach (var xmlFile in xmlFiles)
            {
                var xmlDocument = new XmlDocument();
                xmlDocument.Load(xmlFile);

                // The double slash finds SECTION elements at any depth; the item queries below are
                // relative to each section.
                var sections = xmlDocument.SelectNodes("//SECTION");

                for (var i = 0; i < sections.Count; i++)
                {
                    var sectionId = sections[i].Attributes["ID"].InnerText;

                    var controlItems = sections[i].SelectNodes("CONTROL_TABLE//CONTROL_ITEM");
                    if (controlItems != null)
                    {
                        for (var j = 0; j < controlItems.Count; j++)
                        {
                            var itemId = controlItems[j].Attributes["ID"].InnerText;
                            var itemTitle = controlItems[j].SelectSingleNode("TITLE").InnerText;
                            var itemValue = controlItems[j].SelectSingleNode("VALUE").InnerText;

                            // Add throws an ArgumentException on a duplicate key. Keys compare
                            // without case, so "X" and "x" also collide.
                            _labels.Add(sectionId + DELIMITER + itemId, itemTitle);
                            _toolTips.Add(sectionId + DELIMITER + itemId, itemValue);
                        }
                    }

                    // The ordinal, case-sensitive substring test matches "API_ENUM_" anywhere in
                    // the id. Only those sections register term items.
                    if (sectionId.Contains("API_ENUM_"))
                    {
                        var termItems = sections[i].SelectNodes("TERM_TABLE//TERM_ITEM");
                        if (termItems != null && termItems.Count > 0)
                        {
                            // Items are gathered from under every TERM_TABLE child, yet all of
                            // them are registered with the TITLE attribute of the first such
                            // child.
                            var termTableTitle = sections[i].SelectSingleNode("TERM_TABLE").Attributes["TITLE"].InnerText;

                            for (int j = 0; j < termItems.Count; j++)
                            {
                                string itemName = termItems[j].SelectSingleNode("TITLE").InnerText;
                                string itemValue = termItems[j].SelectSingleNode("VALUE").InnerText;

                                ApiScriptDb.RegisterEnum(sectionId, termTableTitle, itemName, itemValue);
                            }
                        }
                    }

                    var gridItems = sections[i].SelectNodes("GRID_TABLE//GRID_ITEM");
                    if (gridItems != null)
                    {
                        for (var j = 0; j < gridItems.Count; j++)
                        {
                            var itemId = gridItems[j].Attributes["ID"].InnerText;
                            var itemTitle = gridItems[j].SelectSingleNode("TITLE").InnerText;
                            var itemValue = gridItems[j].SelectSingleNode("VALUE").InnerText;

                            // TryAdd keeps an existing entry and drops this one without error.
                            _labels.TryAdd(sectionId + DELIMITER + itemId, itemTitle);
                            _toolTips.TryAdd(sectionId + DELIMITER + itemId, itemValue);
                        }
                    }

                    var toolbarItems = sections[i].SelectNodes("TOOLBAR_TABLE//TOOLBAR_ITEM");
                    if (toolbarItems != null)
                    {
                        for (var j = 0; j < toolbarItems.Count; j++)
                        {
                            var itemId = toolbarItems[j].Attributes["ID"].InnerText;
                            var itemTitle = toolbarItems[j].SelectSingleNode("TITLE").InnerText;
                            var itemValue = toolbarItems[j].SelectSingleNode("VALUE").InnerText;

                            _labels.TryAdd(sectionId + DELIMITER + itemId, itemTitle);
                            _toolTips.TryAdd(sectionId + DELIMITER + itemId, itemValue);
                        }
                    }

                    var chartItems = sections[i].SelectNodes("CHART_TABLE//CHART_ITEM");
                    if (chartItems != null)
                    {
                        for (var j = 0; j < chartItems.Count; j++)
                        {
                            var itemId = chartItems[j].Attributes["ID"].InnerText;
                            var itemTitle = chartItems[j].SelectSingleNode("TITLE").InnerText;
                            var itemValue = chartItems[j].SelectSingleNode("VALUE").InnerText;
                            // Chart items must have XAXIS and YAXIS nodes as well; a missing one
                            // throws.
                            var itemXAxis = chartItems[j].SelectSingleNode("XAXIS").InnerText;
                            var itemYAxis = chartItems[j].SelectSingleNode("YAXIS").InnerText;

                            _labels.TryAdd(sectionId + DELIMITER + itemId, itemTitle);
                            _toolTips.TryAdd(sectionId + DELIMITER + itemId, itemValue);
                            _xAxis.TryAdd(sectionId + DELIMITER + itemId, itemXAxis);
                            _yAxis.TryAdd(sectionId + DELIMITER + itemId, itemYAxis);
                        }
                    }

                    // Only a direct LIBRARY child is read. It is deserialized into a new library
                    // object that is registered with ApiScriptDb.
                    var library = sections[i].SelectSingleNode("LIBRARY");
                    if (library != null)
                    {
                        var apiScriptLibrary = new ApiScriptLibrary();
                        apiScriptLibrary.Deserialize(library);

                        ApiScriptDb.RegisterLibrary(apiScriptLibrary);
                    }
                }

                // Read after all sections of the same file. Each word is stored with an empty
                // section and an empty tooltip, and its text is the element's full inner text.
                var globalWords = xmlDocument.SelectNodes("//GLOBAL_WORDS//WORD");

                for (var k = 0; k < globalWords.Count; k++)
                {
                    var wordId = globalWords[k].Attributes["ID"].InnerText;
                    var wordText = globalWords[k].InnerText;

                    _labels.TryAdd(DELIMITER + wordId, wordText);
                    _toolTips.TryAdd(DELIMITER + wordId, "");
                }
            }
        }

        /// <summary>
        /// Checks titles only, with the same case-insensitive key comparison as the lookups.
        /// </summary>
        public static bool LabelExists(string sectionId, string itemId)
        {
            var id = sectionId + DELIMITER + itemId;
            return _labels.ContainsKey(id);
        }
    }

    public static class UtilityXmlParser
    {
        /// <summary>
        /// Shared by ReadXmlFile, ReadEncryptedXmlFile, WriteEncryptedXmlFile and the XmlDocument
        /// overload of WriteXmlFile. It serializes their file access between threads of this
        /// process. ReadTextFile and the string overload of WriteXmlFile do not take it.
        /// </summary>
        private static readonly object _lock = new();

        /// <summary>
        /// Accepts "true" or "false" in any letter case and throws a FormatException for other
        /// text. A null value throws when ToLower is called on it.
        /// </summary>
        public static bool DeserializeBoolean(string value)
        {
            return Convert.ToBoolean(value.ToLower());
        }

        /// <summary>
        /// Empty fields are dropped, and fields that are only whitespace are skipped after
        /// trimming. For example, "true, ,False" with ',' gives [true, false].
        /// </summary>
        public static List<bool> DeserializeBooleanList(string list, char delimiter)
        {
            var valuesStr = list.Split(new string[] { delimiter.ToString() }, StringSplitOptions.RemoveEmptyEntries);
            var values = new List<bool>(valuesStr.Length);

            for (var j = 0; j < valuesStr.Length; j++)
            {
                valuesStr[j] = valuesStr[j].Trim();
                if (valuesStr[j].Length > 0)
                {
                    values.Add(Convert.ToBoolean(valuesStr[j]));
                }
            }

            return values;
        }

        /// <summary>
        /// Unlike the list readers, this keeps empty fields, so every field must parse. An empty
        /// input or a trailing delimiter throws a FormatException.
        /// </summary>
        public static byte[] DeserializeByteArray(string list, char delimiter)
        {
            var valuesStr = list.Split(delimiter);
            var values = new byte[valuesStr.Length];

            for (var i = 0; i < valuesStr.Length; i++)
            {
                values[i] = Convert.ToByte(valuesStr[i]);
            }

            return values;
        }

        /// <summary>
        /// Empty fields are dropped. Each remaining field must fit 0 to 255, or Convert.ToByte
        /// throws an OverflowException.
        /// </summary>
        public static List<byte> DeserializeByteList(string list, char delimiter)
        {
            var valuesStr = list.Split(new string[] { delimiter.ToString() }, StringSplitOptions.RemoveEmptyEntries);
            var values = new List<byte>(valuesStr.Length);

            for (var j = 0; j < valuesStr.Length; j++)
            {
                values.Add(Convert.ToByte(valuesStr[j]));
            }

            return values;
        }

        /// <summary>
        /// The null provider means the current culture. The result has midnight as its time and
        /// carries the requested kind.
        /// </summary>
        public static DateTime DeserializeDate(string date, DateTimeKind dateTimeKind)
        {
            var tempDate = DateTime.ParseExact(date, "yyyyMMdd", null);

            return new DateTime(tempDate.Ticks, dateTimeKind);
        }

        /// <summary>
        /// Parses with the invariant culture, matching SerializeDateTime. The kind stays
        /// Unspecified unless one is passed.
        /// </summary>
        public static DateTime DeserializeDateTime(string dateTime, DateTimeKind? dateTimeKind = null)
        {
            var temp = DateTime.ParseExact(dateTime, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);

            return dateTimeKind.HasValue ? temp.With(kind: dateTimeKind) : temp;
        }

        public static double DeserializeDouble(string value)
        {
            // Invariant, as SerializeDouble writes it.
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parsed with the invariant culture, so the decimal point is always '.' whatever the
        /// machine's settings.
        /// </summary>
        public static List<double> DeserializeDoubleList(string list, char delimiter)
        {
            var valuesStr = list.Split(new string[] { delimiter.ToString() }, StringSplitOptions.RemoveEmptyEntries);
            var values = new List<double>(valuesStr.Length);

            for (var j = 0; j < valuesStr.Length; j++)
            {
                values.Add(Convert.ToDouble(valuesStr[j], CultureInfo.InvariantCulture));
            }

            return values;
        }

        /// <summary>
        /// Turns each token !1! to !8! into the character it stands for here, applying the
        /// replacements in that fixed order.
        /// </summary>
        public static string DeserializeFilePath(string value)
        {
            value = value.Replace("!1!", "/");
            value = value.Replace("!2!", "\\");
            value = value.Replace("!3!", ":");
            value = value.Replace("!4!", "*");
            value = value.Replace("!5!", "|");
            value = value.Replace("!6!", ">");
            value = value.Replace("!7!", "<");
            value = value.Replace("!8!", ".");

            return value;
        }

        /// <summary>
        /// Uses the current culture. A null string gives 0 rather than throwing, while empty or
        /// non-numeric text throws a FormatException.
        /// </summary>
        public static int DeserializeInt(string value)
        {
            return Convert.ToInt32(value);
        }

        public static long DeserializeLong(string value)
        {
            return Convert.ToInt64(value);
        }

        public static List<long> DeserializeLongList(string list, char delimiter)
        {
            var valuesStr = list.Split(new string[] { delimiter.ToString() }, StringSplitOptions.RemoveEmptyEntries);
            var values = new List<long>(valuesStr.Length);

            for (var j = 0; j < valuesStr.Length; j++)
            {
                values.Add(Convert.ToInt64(valuesStr[j], CultureInfo.InvariantCulture));
            }

            return values;
        }

        public static List<string> DeserializeStringList(string list, char delimiter)
        {
            return DeserializeStringList(list, delimiter.ToString());
        }

        /// <summary>
        /// Splits on the whole delimiter string, trims each part and drops blanks. For example, "a;
        /// ;b" with ";" gives ["a", "b"].
        /// </summary>
        public static List<string> DeserializeStringList(string list, string delimiter)
        {
            var valuesStr = list.Split(delimiter);
            var values = new List<string>(valuesStr.Length);

            for (var j = 0; j < valuesStr.Length; j++)
            {
                valuesStr[j] = valuesStr[j].Trim();
                if (valuesStr[j].Length > 0)
                {
                    values.Add(valuesStr[j]);
                }
            }

            return values;
        }

        /// <summary>
        /// Only a time is parsed, so ParseExact fills in the current date. The result carries
        /// today's date with the given time and kind.
        /// </summary>
        public static DateTime DeserializeTime(string time, DateTimeKind dateTimeKind)
        {
            var tempTime = DateTime.ParseExact(time, "HHmmss", null);

            return new DateTime(tempTime.Ticks, dateTimeKind);
        }

        /// <summary>
        /// Reads the whole file as UTF-8 and decrypts it with DecryptString before parsing it as
        /// XML. The read happens under the shared lock.
        /// </summary>
        public static XmlDocument ReadEncryptedXmlFile(string path)
        {
            lock (_lock)
            {
                using var reader = new StreamReader(path, Encoding.UTF8, false);
                return new XmlDocument
                {
                    InnerXml = reader.ReadToEnd().DecryptString(),
                };
            }
        }

        /// <summary>
        /// Opens the file read-only. StreamReader detects a byte order mark and otherwise reads
        /// UTF-8.
        /// </summary>
        public static string ReadTextFile(string path)
        {
            using var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read));
            return reader.ReadToEnd();
        }

        public static XmlDocument ReadXmlFile(string path)
        {
            lock (_lock)
            {
                var document = new XmlDocument();
                document.Load(path);
                return document;
            }
        }

        /// <summary>
        /// Produces "True" or "False", which DeserializeBoolean reads back.
        /// </summary>
        public static string SerializeBoolean(bool value)
        {
            return Convert.ToString(value);
        }

        /// <summary>
        /// An empty list gives an empty string. Items are joined in order, with the delimiter
        /// between them only.
        /// </summary>
        public static string SerializeBooleanList(List<bool> items, char delimiter)
        {
            var valuesStr = "";
            for (var j = 0; j < items.Count; j++)
            {
                if (j == 0)
                {
                    valuesStr = items[j].ToString().Trim();
                }
                else
                {
                    valuesStr = valuesStr + delimiter + items[j].ToString().Trim();
                }
            }

            return valuesStr;
        }

        public static string SerializeByteArray(byte[] items, char delimiter)
        {
            var valuesStr = "";
            for (var j = 0; j < items.Length; j++)
            {
                if (j == 0)
                {
                    valuesStr = items[j].ToString();
                }
                else
                {
                    valuesStr = valuesStr + delimiter + items[j];
                }
            }

            return valuesStr;
        }

        public static string SerializeByteList(List<byte> items, char delimiter)
        {
            var valuesStr = "";
            for (var j = 0; j < items.Count; j++)
            {
                if (j == 0)
                {
                    valuesStr = items[j].ToString();
                }
                else
                {
                    valuesStr = valuesStr + delimiter + items[j].ToString();
                }
            }

            return valuesStr;
        }

        /// <summary>
        /// Writes the eight-digit form that DeserializeDate expects.
        /// </summary>
        public static string SerializeDate(DateTime date)
        {
            return date.ToString("yyyyMMdd");
        }

        public static string SerializeDateTime(DateTime dateTime)
        {
            // Invariant, as DeserializeDateTime reads it.
            return dateTime.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }

        public static string SerializeDouble(double value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Invariant formatting, so a culture that uses ',' for decimals does not clash with a ','
        /// delimiter.
        /// </summary>
        public static string SerializeDoubleList(List<double> items, char delimiter)
        {
            var valuesStr = "";
            for (var j = 0; j < items.Count; j++)
            {
                if (j == 0)
                {
                    valuesStr = items[j].ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    valuesStr = valuesStr + delimiter + items[j].ToString(CultureInfo.InvariantCulture);
                }
            }

            return valuesStr;
        }

        public static string SerializeInt(int value)
        {
            return Convert.ToString(value);
        }

        public static string SerializeLong(long value)
        {
            return Convert.ToString(value);
        }

        /// <summary>
        /// Invariant formatting, matching DeserializeLongList.
        /// </summary>
        public static string SerializeLongList(List<long> items, char delimiter)
        {
            var valuesStr = "";
            for (var j = 0; j < items.Count; j++)
            {
                if (j == 0)
                {
                    valuesStr = items[j].ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    valuesStr = valuesStr + delimiter + items[j].ToString(CultureInfo.InvariantCulture);
                }
            }

            return valuesStr;
        }

        public static string SerializeStringArray(string[] items, char delimiter)
        {
            return SerializeStringArray(items, delimiter.ToString());
        }

        /// <summary>
        /// A null first item gives a null result when it stands alone, and is treated as empty text
        /// when more items follow. A null later item throws.
        /// </summary>
        public static string SerializeStringArray(string[] items, string delimiter)
        {
            var valuesStr = "";
            for (var j = 0; j < items.Length; j++)
            {
                if (j == 0)
                {
                    valuesStr = items[j]?.Trim();
                }
                else
                {
                    valuesStr = valuesStr + delimiter + items[j].Trim();
                }
            }

            return valuesStr;
        }

        /// <summary>
        /// Each item is trimmed before joining, and any null item throws.
        /// </summary>
        public static string SerializeStringList(List<string> items, char delimiter)
        {
            var valuesStr = "";
            for (var j = 0; j < items.Count; j++)
            {
                if (j == 0)
                {
                    valuesStr = items[j].Trim();
                }
                else
                {
                    valuesStr = valuesStr + delimiter + items[j].Trim();
                }
            }

            return valuesStr;
        }

        /// <summary>
        /// Writes the six-digit form that DeserializeTime expects.
        /// </summary>
        public static string SerializeTime(DateTime time)
        {
            return time.ToString("HHmmss");
        }

        /// <summary>
        /// Overwrites the file with the encrypted text followed by a line break. It writes UTF-8
        /// without a byte order mark, which ReadEncryptedXmlFile reads as UTF-8.
        /// </summary>
        public static void WriteEncryptedXmlFile(string path, XmlDocument document)
        {
            lock (_lock)
            {
                var encrypted = document.InnerXml.EncryptString();
                using var writer = new StreamWriter(path, false);
                writer.WriteLine(encrypted);
            }
        }

        /// <summary>
        /// The callback gets a path from DoSafeFileWriteOperation and writes the whole string
        /// there, creating or truncating that file.
        /// </summary>
        public static void WriteXmlFile(string path, string document)
        {
            UtilityMisc.DoSafeFileWriteOperation(path, (tempPath) =>
            {
                using var writer = new StreamWriter(new FileStream(tempPath, FileMode.Create, FileAccess.Write));
                writer.Write(document);
            });
        }

        /// <summary>
        /// Passes XmlDocument.Save as the write callback, so the document is saved to the path that
        /// DoSafeFileWriteOperation supplies.
        /// </summary>
        public static void WriteXmlFile(string path, XmlDocument document)
        {
            lock (_lock)
            {
                UtilityMisc.DoSafeFileWriteOperation(path, document.Save);
            }
        }
    }
}

namespace Prilarel.Model.Shared.Export
{
    /// <summary>
    /// The constructor is private, so instances come only from the three factories.
    /// </summary>
    public class ScriptImportExportOptions
    {
        public ScriptExportType ExportType { get; }
        public string[] Scripts { get; }

        private ScriptImportExportOptions(ScriptExportType exportType, string[] scripts)
        {
            ExportType = exportType;
            Scripts = scripts;
        }

        /// <summary>
        /// Each read of All or None builds a new instance with an empty array, while Selected keeps
        /// a reference to the caller's array.
        /// </summary>
        public static ScriptImportExportOptions All { get => new ScriptImportExportOptions(ScriptExportType.All, []); }
        public static ScriptImportExportOptions Selected(string[] scripts) => new ScriptImportExportOptions(ScriptExportType.Selected, scripts);
        public static ScriptImportExportOptions None { get => new ScriptImportExportOptions(ScriptExportType.None, []); }
    }
}

namespace Prilarel.Model.Shared.Caching
{
    /// <summary>
    /// Uses double-checked locking. Readers that find a value never lock. A miss locks the backing
    /// store itself, checks again and only then builds and stores a value, so each key is built
    /// once between clears.
    /// </summary>
    public abstract class ConcurrentCache<TCache, TKey, TValue>
    {
        /// <summary>
        /// Both the storage and the lock object for GetOrAdd and Clear.
        /// </summary>
        protected readonly TCache _cache;

        protected abstract bool TryGet(TKey key, out TValue value);
        protected abstract TValue Get(TKey key);
        protected abstract void Set(TKey key, TValue value);
        protected abstract void ClearImpl();

        protected ConcurrentCache(TCache cache)
            => this._cache = cache;

        /// <summary>
        /// For example, two threads miss key 5 together. The first takes the lock, builds and
        /// stores the value. The second then finds it on the second check and returns the same
        /// value. A generator that throws leaves nothing stored. Because the lock covers the whole
        /// cache, a slow generator delays misses on every key.
        /// </summary>
        public TValue GetOrAdd(TKey key, Func<TValue> valueGenerator)
        {
            if (TryGet(key, out var value))
                return value;

            lock (_cache)
            {
                if (TryGet(key, out value))
                    return value;

                Set(key, value = valueGenerator());
                return value;
            }
        }

        /// <summary>
        /// Takes the same lock as GetOrAdd, so clearing cannot interleave with a store. A lock-free
        /// reader may still see an entry until it is removed.
        /// </summary>
        public void Clear()
        {
            lock (_cache)
            {
                ClearImpl();
            }
        }
    }

    public class ConcurrentDictionaryCache<TKey, TValue> : ConcurrentCache<ConcurrentDictionary<TKey, TValue>, TKey, TValue>
    {
        // A concurrent dictionary, as GetOrAdd reads it without the lock while another thread adds.
        public ConcurrentDictionaryCache() : base(new ConcurrentDictionary<TKey, TValue>()) { }

        protected override bool TryGet(TKey key, out TValue value)
        {
            return this._cache.TryGetValue(key, out value);
        }

        protected override TValue Get(TKey key)
        {
            return this._cache[key];
        }

        protected override void Set(TKey key, TValue value)
        {
            // Overwrites any existing entry; GetOrAdd reaches this only after both lookups have
            // missed.
            this._cache[key] = value;
        }

        protected override void ClearImpl()
        {
            _cache.Clear();
        }
    }

    public partial class ConcurrentArrayCache<TValue> : ConcurrentCache<TValue[], int, TValue>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _capacity;
        /// <summary>
        /// Parallel to the values array, one flag per index, marking which slots hold a stored
        /// value.
        /// </summary>
        private readonly bool[] _hasValue;

        protected override bool TryGet(int key, out TValue value)
        {
            // Keys below zero or not below _capacity always miss. Volatile.Read pairs with the
            // Volatile.Write in Set, so a true flag guarantees the value stored before it is
            // visible.
            var hasKey = key >= 0 && key < _capacity && Volatile.Read(ref _hasValue[key]);
            value = hasKey ? _cache[key] : default;
            return hasKey;
        }

        /// <summary>
        /// Does not check the flag, so an empty slot returns default.
        /// </summary>
        protected override TValue Get(int key)
        {
            return _cache[key];
        }

        protected override void Set(int key, TValue value)
        {
            // The flag tells a stored default value apart from an empty slot. It is set after the
            // value, so a lock-free reader that sees it also sees the value.
            _cache[key] = value;
            Volatile.Write(ref _hasValue[key], true);
        }

        /// <summary>
        /// Walks the whole array under the cache lock, resetting each flag and releasing each
        /// stored value.
        /// </summary>
        protected override void ClearImpl()
        {
            for (int i = 0; i < _cache.Length; i++)
            {
                _hasValue[i] = false;
                _cache[i] = default;
            }
        }
    }
}
