// Stand-in for PlayMaker's FsmGameObject: a named GameObject variable of a state machine.
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public class FsmGameObject
	{
		public string Name;
		public GameObject Value;

		public FsmGameObject(string name)
		{
			Name = name;
		}
	}
}
