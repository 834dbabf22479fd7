/*
 * Keeps a process-wide catalog of script API enums and libraries read from XML, plus two general
 * helpers: a file-backed value cache and a dictionary split into encrypted and plain halves. Enums
 * are registered first through RegisterEnum, because each function and parameter copies out its
 * matching enum list while it deserializes. A library then deserializes its functions and sorts
 * them. RegisterLibrary indexes each function per ResourceType, by library name and by identifier,
 * or files it as unsupported for the types it lacks. FileCache serves one value from memory, then
 * from its file, then from its factory, and counts expiry from the file's creation time.
 */
using System.Xml;
using Newtonsoft.Json;
using Prilarel.Core;

namespace Prilarel.Model.Shared
{
    public static class ApiScriptDb
    {
        /// <summary>
        /// Enum entries grouped by their trimmed Type, each list in registration order.
        /// </summary>
        public static Dictionary<string, List<ApiScriptEnum>> AllEnums { get; private set; } = null!;
        /// <summary>
        /// Registered libraries keyed by name; the first library registered under a name is the one
        /// kept.
        /// </summary>
        public static SortedList<string, ApiScriptLibrary> AllLibraries { get; private set; } = null!;
        /// <summary>
        /// Per resource type, maps a library name to the functions usable with that type. Clear
        /// gives every defined ResourceType an inner dictionary, so indexing by type does not miss.
        /// </summary>
        private static Dictionary<ResourceType, Dictionary<string, List<ApiScriptFunction>>> FunctionsByLibrary { get; set; } = null!;
        /// <summary>
        /// Per resource type, maps a function identifier to every function with that identifier, so
        /// functions with the same name from different libraries share one list.
        /// </summary>
        private static Dictionary<ResourceType, Dictionary<string, List<ApiScriptFunction>>> FunctionsByName { get; set; } = null!;
        /// <summary>
        /// Per resource type, maps a library name to the functions that do not list that type.
        /// Functions marked for all types never appear here.
        /// </summary>
        private static Dictionary<ResourceType, Dictionary<string, List<ApiScriptFunction>>> UnsupportedFunctionsByLibrary { get; set; } = null!;

        static ApiScriptDb()
        {
            // Runs Clear so every property is set before any other static member is used.
            Clear();
        }

        public static void Clear()
        {
            // Replaces every collection instead of emptying it, so lists handed out earlier, such
            // as those returned by GetEnums, keep their contents.
            AllLibraries = new SortedList<string, ApiScriptLibrary>(StringComparer.InvariantCulture);
            FunctionsByLibrary = new();
            FunctionsByName = new();
            UnsupportedFunctionsByLibrary = new();
            AllEnums = new(StringComparer.InvariantCulture);

            // Pre-creates one inner dictionary per ResourceType. RegisterLibrary indexes the outer
            // dictionaries without checking and would throw KeyNotFoundException for a missing
            // type.
            foreach (var resourceType in Enum.GetValues<ResourceType>())
            {
                FunctionsByLibrary[resourceType] = new(StringComparer.InvariantCulture);
                FunctionsByName[resourceType] = new(StringComparer.InvariantCulture);
                UnsupportedFunctionsByLibrary[resourceType] = new(StringComparer.InvariantCulture);
            }
        }

        public static List<ApiScriptEnum> GetEnums(string type)
        {
            // An unknown type gives a fresh empty list. A stored null list also comes back
            // empty, so callers never see null.
            return AllEnums.TryGetValue(type, out var enums) ? enums ?? [] : [];
        }

        /// <summary>
        /// Type and name are trimmed but the description is kept as given. Entries are grouped by
        /// type, and duplicates are not filtered.
        /// </summary>
        public static void RegisterEnum(string section, string type, string name, string description)
        {
            var scriptEnum = new ApiScriptEnum { Type = type.Trim(), Name = name.Trim(), Description = description };

            // GetEnums hands out this same list, so an enum registered later also shows up in
            // lists captured earlier for its type. A list captured while the type had no entries
            // was a fresh empty one and stays empty.
            if (!AllEnums.ContainsKey(scriptEnum.Type)) AllEnums[scriptEnum.Type] = [];
            AllEnums[scriptEnum.Type].Add(scriptEnum);
        }

        public static void RegisterLibrary(ApiScriptLibrary library)
        {
            // A second library with an already registered name is dropped whole, and none of its
            // functions get indexed.
            if (!AllLibraries.TryAdd(library.Name, library)) return; // Prevent duplicate library registration.

            for (var i = 0; i < library.Functions.Count; ++i)
            {
                var scriptFunction = library.Functions[i];

                // Register the function for every resource type if it supports all of them.
                if (scriptFunction.AllResourceTypes)
                {
                    // A function marked for all types goes into both indexes for each
                    // ResourceType, ignoring its ResourceTypes list, and never into the
                    // unsupported index.
                    foreach (var resourceType in Enum.GetValues<ResourceType>())
                    {
                        if (!FunctionsByLibrary[resourceType].ContainsKey(library.Name))
                            FunctionsByLibrary[resourceType][library.Name] = [];
                        if (!FunctionsByName[resourceType].ContainsKey(scriptFunction.Identifier))
                            FunctionsByName[resourceType][scriptFunction.Identifier] = [];

                        FunctionsByLibrary[resourceType][library.Name].Add(scriptFunction);
                        FunctionsByName[resourceType][scriptFunction.Identifier].Add(scriptFunction);
                    }
                }
                else
                {
                    // Collects the listed types so the loop below can file the function as
                    // unsupported for each remaining one. A function whose list is empty is
                    // supported nowhere and unsupported everywhere.
                    var supportedResourceTypes = new HashSet<ResourceType>();
                    for (var j = 0; j < scriptFunction.ResourceTypes!.Count; ++j)
                    {
                        var resourceType = scriptFunction.ResourceTypes![j];
                        supportedResourceTypes.Add(resourceType);

                        if (!FunctionsByLibrary[resourceType].ContainsKey(library.Name))
                            FunctionsByLibrary[resourceType][library.Name] = [];
                        if (!FunctionsByName[resourceType].ContainsKey(scriptFunction.Identifier))
                            FunctionsByName[resourceType][scriptFunction.Identifier] = new();

                        FunctionsByLibrary[resourceType][library.Name].Add(scriptFunction);
                        FunctionsByName[resourceType][scriptFunction.Identifier].Add(scriptFunction);
                    }

                    // Register all unsupported resource types functions by library.
                    foreach (var resourceType in Enum.GetValues<ResourceType>())
                    {
                        if (supportedResourceTypes.Contains(resourceType))
                        {
                            continue;
                        }

                        if (!UnsupportedFunctionsByLibrary[resourceType].ContainsKey(library.Name))
                            UnsupportedFunctionsByLibrary[resourceType][library.Name] = [];

                        UnsupportedFunctionsByLibrary[resourceType][library.Name].Add(scriptFunction);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plain record of one enum entry; the constructor starts every text at empty so none is null.
    /// </summary>
    public class ApiScriptEnum
    {
        public ApiScriptEnum()
        {
            Name = "";
            Description = "";
            Type = "";
        }

        public string Description { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }

    public class ApiScriptFunction
    {
        /// <summary>
        /// Set only by Deserialize, when the SCRIPT_TYPE list holds the word all in any letter
        /// case.
        /// </summary>
        public bool AllResourceTypes { get; private set; }
        public string Description { get; set; } = "";
        public string Identifier { get; set; } = "";
        /// <summary>
        /// Back-reference set by ApiScriptLibrary.Deserialize; it stays null for a function
        /// deserialized on its own.
        /// </summary>
        public ApiScriptLibrary? Library { get; set; }
        public List<ApiScriptFunctionParameter> Parameters { get; private set; } = [];

        public List<ResourceType> ResourceTypes { get; private set; } = [];

        public string ReturnDescription { get; set; } = "";

        public List<ApiScriptEnum> ReturnEnums { get; private set; } = [];

        public string ReturnType { get; set; } = "";

        public void Deserialize(XmlNode serializedObject)
        {
            Identifier = UtilityDeserializer.ReadString(serializedObject, "IDENTIFIER");
            ReturnType = UtilityDeserializer.ReadString(serializedObject, "RETURN_TYPE");
            ReturnDescription = UtilityDeserializer.ReadString(serializedObject, "RETURN_DESCRIPTION").Trim();
            // Only types with the "C_" prefix look up enums. Every other type looks up the entries
            // filed under the empty string. The enums must already be registered when this runs,
            // because the list is captured now.
            ReturnEnums = ApiScriptDb.GetEnums(ReturnType.StartsWith("C_") ? ReturnType : "");

            // SCRIPT_TYPE is a comma list. Each name is parsed case-insensitively, and a name that
            // is not a ResourceType is left out of ResourceTypes. Every name is still lowercased
            // so it can match all. For example, 'x, ALL' becomes names [x, all], which sets
            // AllResourceTypes whatever parses.
            var resourceTypeNames = DeserializeStringList(UtilityDeserializer.ReadString(serializedObject, "SCRIPT_TYPE"), ',');
            ResourceTypes = new();
            for (var i = 0; i < resourceTypeNames.Count; ++i)
            {
                if (Enum.TryParse<ResourceType>(resourceTypeNames[i], true, out var resourceType))
                {
                    ResourceTypes.Add(resourceType);
                }
                resourceTypeNames[i] = resourceTypeNames[i].ToLower();
            }

            if (resourceTypeNames.Contains("all"))
                AllResourceTypes = true;

            // Parameters are read in document order, and each one captures its own enum list when
            // it deserializes.
            var parametersNode = UtilityDeserializer.GetChild(serializedObject, "PARAMETERS");
            var parameterNodes = UtilityDeserializer.GetChildren(parametersNode, "PARAMETER");
            Parameters = new List<ApiScriptFunctionParameter>(parameterNodes.Length);
            foreach (var parameterNode in parameterNodes)
            {
                var scriptFunctionParameter = new ApiScriptFunctionParameter();
                scriptFunctionParameter.Deserialize(parameterNode);
                Parameters.Add(scriptFunctionParameter);
            }

            // Normalized the same way as parameter descriptions, ending in a trailing space.
            Description = FormatDescription(UtilityDeserializer.ReadString(serializedObject, "DESCRIPTION"));
        }

        /// <summary>
        /// Splits on the delimiter, trims each piece and drops empty ones. For example, ' a, ,b '
        /// with ',' gives [a, b], and an empty string gives an empty list.
        /// </summary>
        public static List<string> DeserializeStringList(string list, char delimiter)
        {
            var parts = list.Split(delimiter);
            var items = new List<string>(parts.Length);
            for (var i = 0; i < parts.Length; ++i)
            {
                parts[i] = parts[i].Trim();
                if (parts[i].Length > 0)
                {
                    items.Add(parts[i]);
                }
            }
            return items;
        }

        /// <summary>
        /// Turns line breaks into spaces, then joins the words with single spaces, with every word,
        /// the last included, followed by a space. 'Gets\r\n  the value' becomes 'Gets the value ',
        /// and empty input stays empty. Only space characters separate words, so tabs stay inside
        /// words.
        /// </summary>
        private static string FormatDescription(string description)
        {
            var output = "";

            description = description.Replace("\r\n", " ").Replace("\n", " ");
            var splitDesc = description.Split([" "], StringSplitOptions.RemoveEmptyEntries);
            foreach (var word in splitDesc)
            {
                output += word + " ";
            }

            return output;
        }
    }

    public class ApiScriptFunctionParameter
    {
        public string Description { get; set; } = "";

        public List<ApiScriptEnum> Enums { get; set; } = [];

        public string Identifier { get; set; } = "";

        public string Type { get; set; } = "";

        /// <summary>
        /// Applies the same enum lookup rule as the function's return type, so enums must already
        /// be registered here too.
        /// </summary>
        public void Deserialize(XmlNode serializedObject)
        {
            Description = FormatDescription(UtilityDeserializer.ReadString(serializedObject, "DESCRIPTION"));
            Identifier = UtilityDeserializer.ReadString(serializedObject, "IDENTIFIER");
            Type = UtilityDeserializer.ReadString(serializedObject, "TYPE");
            Enums = ApiScriptDb.GetEnums(Type.StartsWith("C_") ? Type : "");
        }

        /// <summary>
        /// Same normalization as ApiScriptFunction.FormatDescription.
        /// </summary>
        private static string FormatDescription(string description)
        {
            var output = "";

            description = description.Replace("\r\n", " ").Replace("\n", " ");
            var splitDesc = description.Split([" "], StringSplitOptions.RemoveEmptyEntries);
            foreach (var word in splitDesc)
            {
                output += word + " ";
            }

            return output;
        }
    }

    public class ApiScriptLibrary
    {
        /// <summary>
        /// Both stay null when Deserialize gets a null node, and RegisterLibrary would throw on a
        /// library left that way.
        /// </summary>
        public List<ApiScriptFunction> Functions { get; private set; } = null!;
        public string Name { get; private set; } = null!;

        public void Deserialize(XmlNode? serializedObject)
        {
            if (serializedObject == null) return;

            Name = UtilityDeserializer.ReadString(serializedObject, "NAME");

            var functionsNode = UtilityDeserializer.GetChild(serializedObject, "FUNCTIONS");
            var functionNodes = UtilityDeserializer.GetChildren(functionsNode, "FUNCTION");
            Functions = new List<ApiScriptFunction>();
            foreach (var functionNode in functionNodes)
            {
                var scriptFunction = new ApiScriptFunction();
                scriptFunction.Deserialize(functionNode);
                scriptFunction.Library = this;
                Functions.Add(scriptFunction);
            }

            // Sorts by identifier with string.CompareTo, which compares by the current culture.
            // RegisterLibrary appends in this order, so each library's per-type lists follow it.
            Functions.Sort((a, b) => a.Identifier.CompareTo(b.Identifier));
        }
    }

    /// <summary>
    /// Holds one value of TFileContent in memory and in the file at filePath, and renews it once it
    /// is older than expirationDays. GetAsync runs Sync, which chooses between the memory copy, the
    /// file and ValueFactory.
    /// </summary>
    public class FileCache<TFileContent>(string filePath, int expirationDays) : IFileCache where TFileContent : class
    {
        /// <summary>
        /// Completed when a running sync finishes; callers that find _isSyncing set await it. A new
        /// one is made under _lock at the start of each sync.
        /// </summary>
        private TaskCompletionSource _refreshInstanceTcs = new();
        private bool _isSyncing;
        private readonly SemaphoreSlim _lock = new(1, 1);
        private TFileContent? _instance;
        /// <summary>
        /// When the memory copy was loaded or produced; it is compared with the cutoff to decide
        /// freshness.
        /// </summary>
        private DateTime? _fileDate;

        /// <summary>
        /// Builds the value. It receives the current instance, which is null when nothing is loaded
        /// and the expired value when one is.
        /// </summary>
        public required CreateOrUpdateValue<TFileContent> ValueFactory { get; init; }

        /// <summary>
        /// Default persistence is JSON through Newtonsoft; both delegates can be replaced at
        /// construction.
        /// </summary>
        public Func<TFileContent, string, Task> Serialize { get; init; } = async (instance, path) =>
            await File.WriteAllTextAsync(path, JsonConvert.SerializeObject(instance));

        public Func<string, Task<TFileContent>> Deserialize { get; init; } = async path =>
            JsonConvert.DeserializeObject<TFileContent>(await File.ReadAllTextAsync(path))!;

        public async Task<TFileContent> GetAsync()
        {
            await Sync(false);
            return _instance!;
        }

        /// <summary>
        /// Non-generic access for callers that hold the cache as IFileCache.
        /// </summary>
        async Task<object> IFileCache.GetAsync()
        {
            return await GetAsync();
        }

        private async Task Sync(bool forceRefresh = false)
        {
            var folder = Path.GetDirectoryName(filePath);
            // A bare file name has no folder part and lives in the working folder.
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder)) Directory.CreateDirectory(folder);

            // Anything newer than expirationDays less 0.01 day counts as fresh. With 7 days the
            // cutoff is 6.99 days back, 14.4 minutes short of a week. With 0 the cutoff lies 14.4
            // minutes ahead, so every call renews.
            var cutoffDate = DateTime.Now.AddDays(-(expirationDays - 0.01));

            using (await _lock.LockAsync())
            {
                // A concurrent caller awaits the running sync while still holding _lock, leaving
                // the thread free for that sync. Without a forced refresh it returns the value that
                // sync produced, or runs its own sync if that one produced none.
                if (_isSyncing)
                {
                    await _refreshInstanceTcs.Task;
                    if (!forceRefresh && _instance != null) return;
                }

                // A forced refresh removes the file and the memory copy, so the file load below is
                // skipped and ValueFactory gets null.
                if (forceRefresh)
                {
                    File.Delete(filePath);
                    _fileDate = null;
                    _instance = null;
                }

                // A fresh memory copy is served without touching the file.
                if (_instance != null && _fileDate > cutoffDate) return;

                // Marks the sync as running before _lock is released, so later callers wait for it
                // while the work itself runs outside the lock.
                _refreshInstanceTcs = new(TaskCreationOptions.RunContinuationsAsynchronously);
                _isSyncing = true;
            }

            // The releaser is disposed on every exit from the method, including the early return
            // after a file load and a thrown exception. Its action clears _isSyncing and completes
            // the task that waiters await.
            using var releaser = new Releaser(() =>
            {
                _isSyncing = false;
                _refreshInstanceTcs.TrySetResult();
            });

            // The file is used only when nothing is in memory and its creation time is after the
            // cutoff. A file that fails to deserialize falls through to ValueFactory.
            if (_instance == null && File.Exists(filePath) && File.GetCreationTime(filePath) > cutoffDate)
            {
                try
                {
                    _instance = await Deserialize(filePath);
                    _fileDate = File.GetCreationTime(filePath);
                    return;
                }
                catch
                {
                    // Ignored; the instance is created anew below.
                }
            }

            try
            {
                _instance = await ValueFactory(_instance);
            }
            catch (Exception ex)
            {
                throw new Exception($"Exception retrieving new instance of {typeof(TFileContent).Name} for caching to \"{filePath}\"", ex);
            }

            try
            {
                await Serialize(_instance, filePath);
            }
            catch (Exception ex)
            {
                throw new Exception($"Exception serializing instance of {typeof(TFileContent).Name} to \"{filePath}\"", ex);
            }

            // Expiry on later loads is judged by the file's creation time, so the file is stamped
            // with the write time here.
            File.SetCreationTime(filePath, DateTime.Now);
            _fileDate = DateTime.Now;
        }
    }

    /// <summary>
    /// Key-value store split into an encrypted half, which reaches JSON only as the string made by
    /// Encrypt, and an exposed half stored as is.
    /// </summary>
    public class PartiallyEncryptedDictionary<TKey, TValue> : IPartiallyEncryptedDictionary, ICanEncrypt where TKey : notnull
    {
        /// <summary>
        /// Snapshot of both halves built by CompileAggregate. Key-only lookups need it and throw
        /// while it is null, and later changes to either half don't reach it until it is compiled
        /// again.
        /// </summary>
        private Dictionary<TKey, TValue>? _aggregate;

        [JsonProperty("Encrypted")]
        public string EncryptedItemsString { get; set; } = "";

        /// <summary>
        /// Not serialized. After loading it is empty until Decrypt runs.
        /// </summary>
        [JsonIgnore]
        public Dictionary<TKey, TValue> EncryptedItems { get; set; } = [];

        [JsonProperty("Naked")]
        public Dictionary<TKey, TValue> ExposedItems { get; set; } = [];

        /// <summary>
        /// Compile the encrypted items and exposed items dictionaries
        /// into an aggregate dictionary for efficient key checks.
        /// </summary>
        public void CompileAggregate()
        {
            // Encrypted entries come first, and DistinctBy keeps the first of each key, so the
            // encrypted value wins. Encrypted {a:1} with Exposed {a:2, b:3} gives {a:1, b:3}.
            _aggregate = new(
                EncryptedItems
                    .Concat(ExposedItems)
                    .DistinctBy(kvp => kvp.Key));
        }

        public void Encrypt(string? key = null)
        {
            // Serializes the current EncryptedItems to JSON and stores the encrypted text; it must
            // run before the object is serialized for the string to be current.
            EncryptedItemsString = JsonConvert.SerializeObject(EncryptedItems).EncryptString(key);
        }

        public void Decrypt(string? key = null)
        {
            // Replaces EncryptedItems with a new dictionary read from the stored string. The
            // aggregate keeps the old entries until CompileAggregate runs.
            EncryptedItems = JsonConvert.DeserializeObject<Dictionary<TKey, TValue>>(EncryptedItemsString.DecryptString(key))!;
        }

        public void ThrowAggregateException()
        {
            if (_aggregate == null)
                throw new Exception($"Partially encrypted dictionary accessed without compiling aggregate!");
        }

        public bool ContainsKey(TKey key)
        {
            ThrowAggregateException();
            return _aggregate!.ContainsKey(key);
        }

        /// <summary>
        /// The overloads with an encrypted flag read one half directly and work without a compiled
        /// aggregate.
        /// </summary>
        public bool ContainsKey(TKey key, bool encrypted)
        {
            var dict = encrypted ? EncryptedItems : ExposedItems;
            return dict.ContainsKey(key);
        }

        public bool TryGet(TKey key, out TValue value)
        {
            ThrowAggregateException();
            return _aggregate!.TryGetValue(key, out value);
        }

        public bool TryGet(TKey key, bool encrypted, out TValue value)
        {
            var dict = encrypted ? EncryptedItems : ExposedItems;
            return dict.TryGetValue(key, out value);
        }

        /// <summary>
        /// Writes go to one half only and reach the key-only lookups after the next
        /// CompileAggregate.
        /// </summary>
        public TValue this[TKey key, bool encrypted]
        {
            get => (encrypted ? EncryptedItems : ExposedItems)[key];
            set => (encrypted ? EncryptedItems : ExposedItems)[key] = value;
        }

        public TValue this[TKey key]
        {
            get
            {
                ThrowAggregateException();
                // Throws KeyNotFoundException for a key in neither half.
                return _aggregate![key];
            }
        }
    }
}
