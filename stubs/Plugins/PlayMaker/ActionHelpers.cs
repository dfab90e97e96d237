// Stand-in for PlayMaker's ActionHelpers: finds a state machine on an object by its name.
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public static class ActionHelpers
	{
		public static PlayMakerFSM GetGameObjectFsm(GameObject go, string fsmName)
		{
			if (go == null)
				return null;
			foreach (PlayMakerFSM fsm in go.GetComponents<PlayMakerFSM>())
				if (fsm.FsmName == fsmName)
					return fsm;
			return null;
		}
	}
}
