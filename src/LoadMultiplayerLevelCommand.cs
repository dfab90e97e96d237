using UnityEngine;

/// <summary>
/// Starts the online race from the lobby: the lobby takes the level and goes to DoStartGame, where
/// this player is marked ready and the host, once all are ready or its countdown is over, has every
/// player load the level.
/// </summary>
public class LoadMultiplayerLevelCommand : Command
{
	public string level = string.Empty;

	public static void Load(string level)
	{
		LoadMultiplayerLevelCommand command = new LoadMultiplayerLevelCommand();
		command.level = level;
		command.Do();
	}

	public override void Do()
	{
		if(isEmpty)
			return;
		base.Do();
		NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if(lobby)
		{
			lobby.LevelToLoad = level;
			lobby.NextState("DoStartGame");
		}
	}

	public override Command Clone()
	{
		LoadMultiplayerLevelCommand command = (LoadMultiplayerLevelCommand)CloneOnRoot();
		command.level = level;
		return command;
	}
}
