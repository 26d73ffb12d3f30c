using System.Xml;

/// <summary>
/// Helpers for writing XML data files.
/// </summary>
public class WriterUtils
{
	public static void WriteAttribute(XmlWriter writer, string name, string value)
	{
		writer.WriteStartAttribute(name);
		writer.WriteString(value);
		writer.WriteEndAttribute();
	}
}
