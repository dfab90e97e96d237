using UnityEngine;

/// <summary>
/// The drive academy's messages (Resources/FinesMessagesDataBase): each has an Id, the name of the
/// fine it explains ("wrongway", "Outoftheway"...) and a text for each moment (eMessageType). A
/// level shows its own message by Id; a fine finds its message by name.
/// </summary>
public class FinesMessagesDataBase : ScriptableObject
{
	public enum eMessageType { start, end }

	[System.Serializable]
	public class MessageIndecator
	{
		public int Id;
		public eMessageType type;
	}

	[System.Serializable]
	public class Message
	{
		public int Id;
		public string name;
		/// <summary>
		/// The text for each eMessageType, in its order.
		/// </summary>
		public string[] texts = new string[0];
	}

	public Message[] messages = new Message[0];

	static FinesMessagesDataBase instance;

	public static FinesMessagesDataBase loadInstance()
	{
		if(instance == null)
		{
			instance = (FinesMessagesDataBase)Resources.Load("FinesMessagesDataBase", typeof(FinesMessagesDataBase));
		}
		return instance;
	}

	/// <summary>
	/// The message of the fine with that name, for that moment; null if there is none.
	/// </summary>
	public MessageIndecator GetMessageId(string fineName, eMessageType type)
	{
		foreach(Message m in messages)
		{
			if(m.name == fineName)
			{
				MessageIndecator mi = new MessageIndecator();
				mi.Id = m.Id;
				mi.type = type;
				return mi;
			}
		}
		return null;
	}

	/// <summary>
	/// The text of the message, or an empty string if the table has none.
	/// </summary>
	public string GetText(MessageIndecator mi)
	{
		foreach(Message m in messages)
		{
			if(m.Id == mi.Id && (int)mi.type < m.texts.Length)
			{
				return m.texts[(int)mi.type];
			}
		}
		return string.Empty;
	}
}
