using System;
using UnityEngine;

namespace Example
{
	/// <summary>Short hands for building scene objects in code, as a scene file would hold them.</summary>
	public static class Build
	{
		public static GameObject Obj(string name, GameObject parent = null)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
				go.transform.parent = parent.transform;
			return go;
		}

		public static T Add<T>(GameObject parent, string name, Action<T> setup = null) where T : Component
		{
			T c = Obj(name, parent).AddComponent<T>();
			if (setup != null)
				setup(c);
			return c;
		}

		public static UILabel Label(GameObject parent, string name, string text = "")
		{
			UILabel label = Add<UILabel>(parent, name);
			label.text = text;
			return label;
		}

		/// <summary>A UILabel with the game's UILabelDynamic beside it.</summary>
		public static UILabelDynamic DynamicLabel(GameObject parent, string name)
		{
			UILabelDynamic label = Label(parent, name).gameObject.AddComponent<UILabelDynamic>();
			return label;
		}

		public static GameObject Inactive(GameObject go)
		{
			go.SetActive(false);
			return go;
		}

		/// <summary>A UIRadioButton on the object that switches nothing but its own state.</summary>
		public static UIRadioButton Radio(GameObject go)
		{
			UIRadioButton radio = go.AddComponent<UIRadioButton>();
			radio.trigger = UIRadioButton.Trigger.None;
			radio.onActivateEnable = radio.onActivateDisable = radio.onDeActivateEnable = radio.onDeActivateDisable = new GameObject[0];
			radio.forwardActivate = radio.forwardDeActivate = new GameObject[0];
			radio.forwardActivateByName = new string[0];
			return radio;
		}
	}
}
