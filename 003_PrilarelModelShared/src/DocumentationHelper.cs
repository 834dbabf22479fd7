/*
 * Attributes that tag an enum with a section id and a field with an item id; each only stores the
 * string.
 */
namespace Prilarel.Model.Shared;

[AttributeUsage(AttributeTargets.Enum)]
public class DisplayStringSectionIdAttribute(string sectionId) : Attribute
{
	public string SectionId { get; } = sectionId;
}

[AttributeUsage(AttributeTargets.Field)]
public class DisplayStringItemIdAttribute(string itemId) : Attribute
{
	public string ItemId { get; } = itemId;
}
