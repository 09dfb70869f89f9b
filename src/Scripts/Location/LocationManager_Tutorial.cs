/*
 * Drives tutorial progress as a state machine. Awake finds the dialogue system and starts at
 * helloWorld, FixedUpdate polls for the current state's goal, and ChangeState switches to a new
 * state. QuickAttackLesson moves to useQuickAttack, and the StartDialogue methods point the
 * dialogue system at an NPC and open a conversation.
 */
using UnityEngine;

public class LocationManager_Tutorial : MonoBehaviour 
{
	DialogueSystem DS;

	[Header("States and Targets")]
	public States currentState;


	public Transform useQuickAttackTarget;
	public Transform talkWithMentor2Target;
	public Transform useStrAttackTarget;
	public Transform killWolfsTarget;
	public Transform useRunTarget;
	public Transform goToBridgeTarget;
	public Transform useShieldTarget;
	public Transform defenceBridgeTarget;
	public Transform defenceGatesTarget;

	[Header("NPCs")]
	public NPC NPC_Mentor;
	public NPC NPC_Trainer;

	[Header("Objects")]
	public Creature[] Dummies;

	void Awake ()
	{
		DS = FindObjectOfType<DialogueSystem>();
		currentState = States.helloWorld;
	}

	void FixedUpdate ()
	{
		switch(currentState)
		{
		case States.helloWorld:
			break;
		case States.useQuickAttack:
			foreach(Creature c in Dummies)
			{
				// A dummy counts as hit once it has lost at least 6 HP. For example, with HP_max
				// 20 it needs HP_cur of 14 or less. Any one dummy is enough.
				if(c.HP_cur <= c.HP_max - 6f)
				{
					ChangeState(States.talkWithMentor2);
				}
			}
			break;
		case States.talkWithMentor2:
			break;
		case States.useStrAttack:
			break;
		case States.killWolfs:
			break;
		case States.useRun:
			break;
		case States.goToBridge:
			break;
		case States.useShield:
			break;
		case States.defenceBridge:
			break;
		case States.defenceGates:
			break;
		default:
			break;
		}
	}

	void ChangeState(States s)
	{
		// Assigns the state before the switch, so FixedUpdate checks the new state from the next
		// physics step on.
		currentState = s;
		switch(s)
		{
		case States.helloWorld:
			break;
		case States.useQuickAttack:
			break;
		case States.talkWithMentor2:
			break;
		case States.useStrAttack:
			break;
		case States.killWolfs:
			break;
		case States.useRun:
			break;
		case States.goToBridge:
			break;
		case States.useShield:
			break;
		case States.defenceBridge:
			break;
		case States.defenceGates:
			break;
		default:
			break;
		}
	}

	public enum States
	{
		helloWorld,
		useQuickAttack,
		talkWithMentor2,
		useStrAttack,
		killWolfs,
		useRun,
		goToBridge,
		useShield,
		defenceBridge,
		defenceGates
	}

	//the mentor's answer (Dialogues/lesson) starts the first lesson
	public void QuickAttackLesson()
	{
		ChangeState(States.useQuickAttack);
	}

	public void StartDialogue_Mentor()
	{
		// Requires Awake to have run first, since DS is only set there.
		DS.target = NPC_Mentor;
		DS.StartDialogue();
	}

	public void StartDialogue_Trainer()
	{
		DS.target = NPC_Trainer;
		DS.StartDialogue();
	}
}
