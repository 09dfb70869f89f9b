/*
 * Shows an NPC's dialogue one node at a time: StartDialogue opens the target's first node, and
 * each answer button calls Answer, which may first send a named message to an object and then
 * moves to that answer's next node. A null next node closes the window and clears show.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogueSystem : MonoBehaviour
{
    public bool show;
    public NPC target;

    public GameObject dialogueWindow;
    public Text dialogueText;
    public Text[] answerTexts;

    DialogueNode node;

    public void StartDialogue()
    {
        ShowNode(target.dialogue);
    }

    // answer buttons
    public void Answer(int index)
    {
        DialogueAnswerNode answer = node.answers[index];
        if (!string.IsNullOrEmpty(answer.targetObjectEvent))
        {
            answer.targetObject.SendMessage(answer.targetObjectEvent);
        }
        ShowNode(answer.nextNode);
    }

    void ShowNode(DialogueNode n)
    {
        node = n;
        show = node != null;
        dialogueWindow.SetActive(show);
        if (!show)
            return;

        // Language pref 0 means English; any other value shows the Russian text.
        bool en = PlayerPrefs.GetInt("lang") == 0;
        dialogueText.text = en ? node.textEN : node.textRU;
        for (int i = 0; i < answerTexts.Length; i++)
        {
            // Answer slots beyond the node's answer count are hidden, so a node with two answers
            // leaves the third slot off.
            answerTexts[i].gameObject.SetActive(i < node.answers.Length);
            if (i < node.answers.Length)
            {
                answerTexts[i].text = en ? node.answers[i].answerEN : node.answers[i].answerRU;
            }
        }
    }
}
