using UnityEngine;

/// <summary>
/// Plays the game's music on the AudioSource beside it: one looping clip for each MusicType, in
/// the order of the enum. The object also carries the scene's AudioListener, which a screen with
/// its own listener switches off.
/// </summary>
public class MusicManager : MonoBehaviour
{
	public enum MusicType { StoryMusic }

	public AudioClip[] music = new AudioClip[0];

	/// <summary>
	/// Starts the clip of that type; the music that already plays it goes on, and a type with no
	/// clip leaves the current music as it is.
	/// </summary>
	public void Play(MusicType type)
	{
		int index = (int)type;
		if(index >= music.Length || music[index] == null)
			return;
		if(audio.clip == music[index] && audio.isPlaying)
			return;
		audio.clip = music[index];
		audio.loop = true;
		audio.Play();
	}
}
