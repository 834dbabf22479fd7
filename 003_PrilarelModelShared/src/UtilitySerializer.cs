/*
 * Builds XML as text by appending one element per line to a StringBuilder, then parses the
 * finished text into an XmlDocument. Values are formatted through UtilityXmlParser and can be read
 * back with the matching UtilityDeserializer methods. OpenChild and CloseChild must be paired so
 * that the text has a single well-formed root before it is parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Prilarel.Model.Shared;

public static class UtilitySerializer
{

    public static void CloseChild(StringBuilder stringBuilder, string key) => stringBuilder.AppendLine($"</{key}>");

    public static void OpenChild(StringBuilder stringBuilder, string key) => stringBuilder.AppendLine($"<{key}>");

    public static XmlDocument ToXmlDocument(StringBuilder stringBuilder)
    {
        var xmlDocument = new XmlDocument();
        // LoadXml throws XmlException if the text is not well-formed, for example when an
        // OpenChild is left unclosed or there are two top-level elements.
        xmlDocument.LoadXml(stringBuilder.ToString());
        return xmlDocument;
    }

    /// <summary>
    /// Returns the whole document, not its root element, so XPath keys start at the root name:
    /// after OpenChild "Root", WriteInt "A" 5 and CloseChild "Root", ReadInt("Root/A") gives 5.
    /// </summary>
    public static XmlNode ToXmlNode(StringBuilder stringBuilder)
    {
        var xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(stringBuilder.ToString());
        return xmlDocument;
    }

    public static XmlNode ToXmlNode(string str)
    {
        var xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(str);
        return xmlDocument;
    }

    public static void WriteBool(StringBuilder stringBuilder, string key, bool value) => stringBuilder.AppendLine($"<{key}>{UtilityXmlParser.SerializeBoolean(value)}</{key}>");

    public static void WriteBoolArray(StringBuilder stringBuilder, string key, bool[] value) => stringBuilder.AppendLine($"<{key}>{UtilityXmlParser.SerializeBooleanList([.. value], ',')}</{key}>");

    public static void WriteByteArray(StringBuilder stringBuilder, string key, byte[] value, char delimiter = ',') => stringBuilder.AppendLine($"<{key}>{UtilityXmlParser.SerializeByteArray(value, delimiter)}</{key}>");

    /// <summary>
    /// The value is inserted raw, so it must already be escaped text or markup; WriteString is the
    /// variant that wraps text in CDATA.
    /// </summary>
    public static void WriteChild(StringBuilder stringBuilder, string key, string value) => stringBuilder.AppendLine($"<{key}>{value}</{key}>");

    public static void WriteChild(StringBuilder stringBuilder, string value) => stringBuilder.AppendLine(value);

    public static void WriteDate(StringBuilder stringBuilder, string key, DateTime value) => stringBuilder.AppendLine($"<{key}>{UtilityXmlParser.SerializeDate(value)}</{key}>");
    public static void WriteDateTime(StringBuilder stringBuilder, string key, DateTime value) => stringBuilder.AppendLine($"<{key}>{UtilityXmlParser.SerializeDateTime(value)}</{key}>");

    public static void WriteDouble(StringBuilder stringBuilder, string key, double value) => stringBuilder.AppendLine($"<{key}>{UtilityXmlParser.SerializeDouble(value)}</{key}>");

    public static void WriteDoubleArray(StringBuilder stringBuilder, string key, double[] value) => stringBuilder.AppendLine($"<{key}>{UtilityXmlParser.SerializeDoubleList([.. value], ',')}</{key}>");

    public static void WriteInt(StringBuilder stringBuilder, string key, int value) => stringBuilder.AppendLine($"<{key}>{value}</{key}>");

    public static void WriteLong(StringBuilder stringBuilder, string key, long value) => stringBuilder.AppendLine($"<{key}>{value}</{key}>");

    /// <summary>
    /// CDATA lets the text hold &lt; and &amp; without escaping, and ReadString returns that text
    /// as the node's InnerText.
    /// </summary>
    public static void WriteString(StringBuilder stringBuilder, string key, string value) => stringBuilder.AppendLine($"<{key}><![CDATA[{value}]]></{key}>");

    /// <summary>
    /// The char delimiter is turned into a one-character string and handled by the string overload.
    /// </summary>
    public static void WriteStringArray(StringBuilder stringBuilder, string key, string[] value, char delimiter = ',') => WriteStringArray(stringBuilder, key, value, delimiter.ToString());

    public static void WriteStringArray(StringBuilder stringBuilder, string key, string[] value, string delimiter) => stringBuilder.AppendLine($"<{key}><![CDATA[{UtilityXmlParser.SerializeStringArray(value, delimiter)}]]></{key}>");

    /// <summary>
    /// Each pair is written as key, keyValueDelimiter, value inside CDATA, the form
    /// ReadDictionaryArray splits; a key containing keyValueDelimiter would be cut at the wrong
    /// place when read back.
    /// </summary>
    public static void WriteDictionary(StringBuilder stringBuilder, string key, IReadOnlyDictionary<string, string> dictionary, string delimiter, string keyValueDelimiter) => stringBuilder.AppendLine($"<{key}><![CDATA[{UtilityXmlParser.SerializeStringArray(dictionary.Select(kvp => kvp.Key + keyValueDelimiter + kvp.Value).ToArray(), delimiter)}]]></{key}>");

    public static void WriteTime(StringBuilder stringBuilder, string key, DateTime value) => stringBuilder.AppendLine($"<{key}>{UtilityXmlParser.SerializeTime(value)}</{key}>");

}
