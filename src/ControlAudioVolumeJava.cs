using UnityEngine;

/// <summary>
/// The volume control of the game's UnityScript objects: each AudioSource on this object plays at
/// its own volume times the level of its group (saved as MusicVolume or SFXVolume, 0.5 unsaved).
/// </summary>
public class ControlAudioVolumeJava : MonoBehaviour
{
	public AudioTypeJava audioType;

	private AudioSource[] audios;
	private float[] init_volumes;

	void Awake()
	{
		audios = GetComponents<AudioSource>();
		init_volumes = new float[audios.Length];
		for (int a = 0; a < audios.Length; a++)
			init_volumes[a] = audios[a].volume;
		SetVolume(PlayerPrefsWrapper.GetFloat(audioType == AudioTypeJava.Music ? "MusicVolume" : "SFXVolume", 0.5f));
	}

	/// <summary>
	/// Before Awake there is nothing to set: Awake then reads the saved level.
	/// </summary>
	public void SetVolume(float level)
	{
		if (audios == null)
			return;
		for (int a = 0; a < audios.Length; a++)
			audios[a].volume = init_volumes[a] * level;
	}
}
