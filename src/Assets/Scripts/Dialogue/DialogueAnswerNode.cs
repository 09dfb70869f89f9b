/*
 * A dialogue answer option stored as a Unity asset and serializable to XML. It links the answer's
 * text to the next node, a target scene object and event, and a variable check and assignment.
 */
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[XmlType("DialogueAnswerNode")]
[CreateAssetMenu(menuName = "Quests/Dialogues/AnswerNode")]
public class DialogueAnswerNode : ScriptableObject
{
    [TextArea]
    public string answerRU;
    [TextArea]
    public string answerEN;

    [Space]
    public DialogueNode nextNode;

    public string targetObjectName;
    public string targetObjectEvent;
    [HideInInspector]
    public MonoBehaviour targetObject
    {
        // The object is looked up by name on every read. If no object has that name, Find returns
        // null and GetComponent throws.
        get { return GameObject.Find(targetObjectName).GetComponent<MonoBehaviour>(); }
    }

    [XmlElement("ConditionVariable")]
    public SerializedVarialbe condition;
    [XmlElement("SetVariable")]
    public SerializedVarialbe value;
}
