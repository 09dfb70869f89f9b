/*
 * One dialogue step as an asset: Russian and English text plus the answers offered from it.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Quests/Dialogues/Node")]
public class DialogueNode : ScriptableObject
{
    [TextArea]
    public string textRU;
    [TextArea]
    public string textEN;

    public DialogueAnswerNode[] answers;
}
