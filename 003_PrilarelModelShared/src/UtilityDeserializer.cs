/*
 * Extension methods that read typed values from XML child nodes picked by an XPath key. Each
 * reader takes the first matching node, hands its inner text to UtilityXmlParser for conversion
 * and returns a default when the node is absent. Array readers also treat empty text as absent.
 * UtilitySerializer writes the elements these methods read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Prilarel.Model.Shared;

public static class UtilityDeserializer
{

    /// <summary>
    /// Returns null when nothing matches; like the typed readers, it needs a non-null xmlNode,
    /// whereas both GetChildren overloads return an empty array for a null node.
    /// </summary>
    public static XmlNode GetChild(this XmlNode xmlNode, string key) => xmlNode.SelectSingleNode(key);

    public static XmlNode[] GetChildren(this XmlNode xmlNode, string key) => xmlNode?.SelectNodes(key)?.OfType<XmlNode>().ToArray() ?? [];

    public static XmlNode[] GetChildren(this XmlNode xmlNode) => xmlNode?.ChildNodes?.OfType<XmlNode>().ToArray() ?? [];

    public static bool ReadBool(this XmlNode xmlNode, string key, bool defaultValue = false)
    {
        var node = xmlNode.SelectSingleNode(key);
        return node != null ? UtilityXmlParser.DeserializeBoolean(node.InnerText) : defaultValue;
    }

    public static Guid ReadGuid(this XmlNode xmlNode, string key, Guid? defaultValue = null)
    {
        var node = xmlNode.SelectSingleNode(key);
        // Absent or unparsable text falls back to defaultValue, or to Guid.Empty when that is
        // null.
        return node != null && Guid.TryParse(node.InnerText, out var guid) ? guid : defaultValue ?? Guid.Empty;
    }

    public static bool? ReadBoolOrNull(this XmlNode xmlNode, string key)
    {
        var node = xmlNode.SelectSingleNode(key);
        // An absent node gives null rather than false, so callers can tell a missing flag from a
        // stored false.
        return node != null ? UtilityXmlParser.DeserializeBoolean(node.InnerText) : null;
    }

    public static bool[] ReadBoolArray(this XmlNode xmlNode, string key, char delimiter = ',')
    {
        var node = xmlNode.SelectSingleNode(key);
        return !string.IsNullOrEmpty(node?.InnerText) ? UtilityXmlParser.DeserializeBooleanList(node.InnerText, delimiter).ToArray() : [];
    }

    public static byte[] ReadByteArray(this XmlNode xmlNode, string key, byte[] defaultArray = null, char delimiter = ',')
    {
        var node = xmlNode.SelectSingleNode(key);
        // Empty or absent text returns defaultArray, or a new empty array when that is null.
        return !string.IsNullOrEmpty(node?.InnerText) ? UtilityXmlParser.DeserializeByteArray(node.InnerText, delimiter) : defaultArray ?? [];
    }

    public static DateTime ReadDate(this XmlNode xmlNode, string key, DateTime defaultValue, DateTimeKind dateTimeKind)
    {
        var node = xmlNode.SelectSingleNode(key);
        return node != null ? UtilityXmlParser.DeserializeDate(node.InnerText, dateTimeKind) : defaultValue;
    }

    public static DateTime ReadDateTime(this XmlNode xmlNode, string key, DateTime? defaultValue = null)
    {
        var node = xmlNode.SelectSingleNode(key);
        // An absent node yields DateTime.MaxValue unless defaultValue is given.
        return node != null ? UtilityXmlParser.DeserializeDateTime(node.InnerText) : defaultValue ?? DateTime.MaxValue;
    }

    public static double ReadDouble(this XmlNode xmlNode, string key, double defaultValue = 0)
    {
        var node = xmlNode.SelectSingleNode(key);
        return node != null ? UtilityXmlParser.DeserializeDouble(node.InnerText) : defaultValue;
    }

    public static double[] ReadDoubleArray(this XmlNode xmlNode, string key, char delimiter = ',')
    {
        var node = xmlNode.SelectSingleNode(key);
        return !string.IsNullOrEmpty(node?.InnerText) ? UtilityXmlParser.DeserializeDoubleList(node.InnerText, delimiter).ToArray() : [];
    }

    public static T ReadEnum<T>(this XmlNode xmlNode, string key, T defaultValue = default) where T : struct
    {
        var node = xmlNode.SelectSingleNode(key);
        if (node == null)
            return defaultValue;

        // Enum.TryParse is case-sensitive and also accepts numeric strings, including numbers with
        // no named member; when parsing fails, defaultValue is returned.
        return Enum.TryParse(node.InnerText, out T parsedValue) ? parsedValue : defaultValue;
    }

    public static int ReadInt(this XmlNode xmlNode, string key, int defaultValue = 0)
    {
        var node = xmlNode.SelectSingleNode(key);
        return node != null ? UtilityXmlParser.DeserializeInt(node.InnerText) : defaultValue;
    }

    public static long ReadLong(this XmlNode xmlNode, string key, long defaultValue = 0)
    {
        var node = xmlNode.SelectSingleNode(key);
        return node != null ? UtilityXmlParser.DeserializeLong(node.InnerText) : defaultValue;
    }

    public static string ReadString(this XmlNode xmlNode, string key, string defaultValue = "")
    {
        // A node that is present but has empty text returns the empty string, not defaultValue.
        return xmlNode.SelectSingleNode(key)?.InnerText ?? defaultValue;
    }

    public static string[] ReadStringArray(this XmlNode xmlNode, string key, string delimiter = ",")
    {
        var node = xmlNode.SelectSingleNode(key);
        return !string.IsNullOrEmpty(node?.InnerText) ? UtilityXmlParser.DeserializeStringList(node.InnerText, delimiter).ToArray() : [];
    }

    public static Dictionary<string, string> ReadDictionaryArray(this XmlNode xmlNode, string key, string delimiter, string keyValueDelimiter)
    {
        var node = xmlNode.SelectSingleNode(key);
        var value = node?.InnerText;
        if (string.IsNullOrEmpty(value))
            return [];

        // Each item is split at keyValueDelimiter, with the first part as the key and the second
        // as the value: with "=", the item "a=1=2" gives key a and value 1.
        var pairs = UtilityXmlParser.DeserializeStringList(node.InnerText, delimiter).Select(str => str.Split(keyValueDelimiter));
        // An item without keyValueDelimiter throws IndexOutOfRangeException, and a repeated key
        // throws ArgumentException from ToDictionary.
        return pairs.ToDictionary(x => x[0], x => x[1]);
    }

    public static DateTime ReadTime(this XmlNode xmlNode, string key, DateTime defaultValue, DateTimeKind dateTimeKind)
    {
        var node = xmlNode.SelectSingleNode(key);
        return node != null ? UtilityXmlParser.DeserializeTime(node.InnerText, dateTimeKind) : defaultValue;
    }

}
