using UnityEngine;

public class ControlAudioVolume : MonoBehaviour 
{
	
	public enum AudioType
	{
		SFX, 
		Music
	}
	public AudioType audioType;
	
	public enum UpdateType
	{
		None, 
		EveryFixedUpdate, 
		EveryUpdate
	}
	public UpdateType updateType;
	
	
	// array of AudioSource : we need an array as audio sounds
	// can be attached to a parent gameobject, but to also children
	private AudioSource[] audios;
	
	// the initial volume of each audio, as we will use it to compute the volume dynamically
	private float[] init_volumes;
	
	private float masterVolume;
	
	public float Volume
	{
		get{
			return masterVolume;
		}
	}
	
	void Awake()
	{
		// Only AudioSources on this same GameObject are collected, not those on children; with
		// none found, every volume method below does nothing.
		audios = GetComponents<AudioSource>();
		
		if(audios != null && audios.Length > 0)
		{
			// init_volumes is index-aligned with audios and holds each source's authored volume,
			// so the saved level scales it rather than replacing it. Example: authored 0.8 with
			// saved 0.5 plays at 0.4.
			init_volumes = new float[audios.Length];
			
			for (int a = 0; a < audios.Length; a++)
				init_volumes[a] = audios[a].volume;
			
			if(audioType == AudioType.Music)
			{
				// Music and SFX read separate saved keys; a missing key defaults to half loudness.
				masterVolume = PlayerPrefsWrapper.GetFloat("MusicVolume", 0.5f);
				SetVolume(masterVolume);
			}
			else
			{
				masterVolume = PlayerPrefsWrapper.GetFloat("SFXVolume", 0.5f);
				SetVolume(masterVolume);
			}
		}
		
		// if this script will periodically update the volume, or not
		// use case: one time at the begining
		if(updateType == UpdateType.None)
			this.enabled = false;
	}
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// change the master volume, loudness
	public void SetVolume(float masterVolume) 
	{
		this.masterVolume = masterVolume;
			
		SetVolume();
	}

	
	// set the volume ,all the AudioSources on this GameObject, accorsing to the master volume
	// by multiplying the initial volume by the master volume
	void SetVolume()
	{
		if(audios != null && audios.Length > 0)
		{
			for (int a = 0; a < audios.Length; ++a)
				audios[a].volume = init_volumes[a] * masterVolume;
		}
	}
	
	// change the initial volume, and change the volume according to the master volume
	void ChangeInitVolume(GameObject obj)
	{
		if(audios != null && audios.Length > 0)
		{
			for (int a = 0; a < audios.Length; ++a)
			{
				// if the audio is the same passed as a parameter
				// change the init_volume from the passed volume
				if(obj.audio == audios[a])
				{
					init_volumes[a] = obj.audio.volume;
					
					// While the game is paused, the new base volume is still stored so that
					// Resume() restores it.
					if(Time.timeScale == 0.0f) // to make sure that sound is silenced when pause
						audios[a].volume = 0f;
					else 
						audios[a].volume = init_volumes[a] * masterVolume;
					
					// Only the first matching source is updated.
					break;
				}
			}
		}
	}
	
	
	public void Pause()
	{
		if(audios != null && audios.Length > 0)
		{
			// The scaled volumes are not kept here; Resume() rebuilds them from init_volumes and
			// masterVolume.
			for (int a = 0; a < audios.Length; ++a)
				audios[a].volume = 0f;
		}
	}
	
	public void Resume()
	{
		if(audios != null && audios.Length > 0)
		{
			for (int a = 0; a < audios.Length; ++a)
				audios[a].volume = init_volumes[a] * masterVolume;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Only the first AudioSource is silenced each frame, and nothing here restores it when the
		// time scale returns to non-zero.
		if(Time.timeScale == 0.0f && audio)
			this.audio.volume = 0f;
	}
	
}
