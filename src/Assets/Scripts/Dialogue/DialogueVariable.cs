/*
 * A named integer that answer nodes use as a condition and as an assignment.
 */
using System.Xml.Serialization;

[System.Serializable][XmlType ("SerializedVarialbe")]
public class SerializedVarialbe
{
    public string variable = string.Empty;
    public int value;
}
