// Stand-in for PlayMaker's FsmVariables: the GameObject variables a state machine declares.
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
	public class FsmVariables
	{
		public List<FsmGameObject> GameObjectVariables = new List<FsmGameObject>();

		/// <summary>The declared variable of that name, or null.</summary>
		public FsmGameObject GetFsmGameObject(string name)
		{
			return GameObjectVariables.Find(v => v.Name == name);
		}
	}
}
