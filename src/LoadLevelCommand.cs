/// <summary>
/// Loads a scene in place of the current one; UnDo loads currentScene again.
/// </summary>
public class LoadLevelCommand : LoadMenuCommand
{
	public LoadLevelCommand()
	{
		loadAdditive = false;
	}
}
