/// <summary>
/// A Creature that also holds an atFight flag and a DialogueNode.
/// </summary>
public class NPC : Creature
{
    public bool atFight;
    public DialogueNode dialogue;
}
