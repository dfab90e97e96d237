/// <summary>
/// The volume group of a ControlAudioVolumeJava.
/// </summary>
public enum AudioTypeJava
{
	SFX,
	Music
}
