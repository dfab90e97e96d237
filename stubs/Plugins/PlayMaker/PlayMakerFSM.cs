// Stand-in for PlayMaker's PlayMakerFSM: a named state machine on an object; it holds its Fsm and variables, and plays no states.
using UnityEngine;
using HutongGames.PlayMaker;

public class PlayMakerFSM : MonoBehaviour
{
	public string FsmName = "FSM";
	public Fsm Fsm = new Fsm();
	public FsmVariables FsmVariables = new FsmVariables();
}
