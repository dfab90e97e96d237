// Stand-in for PlayMaker's Fsm: records the events sent to it, in order, for the host that plays the states.
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
	public class Fsm
	{
		public List<string> events = new List<string>();

		public string LastEvent
		{
			get { return events.Count > 0 ? events[events.Count - 1] : null; }
		}

		public void Event(string eventName)
		{
			events.Add(eventName);
		}
	}
}
