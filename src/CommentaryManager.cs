using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The race commentary: AddRandomEventOfType plays a random line of that type from `events` on
/// this object's AudioSource, unless the last line is still playing or Stop was called (the
/// results screen stops it).
/// </summary>
public class CommentaryManager : MonoBehaviour
{
	public AudioEventsData events;

	/// <summary>
	/// The line played last.
	/// </summary>
	public AudioEvent playing;

	float busyUntil;
	bool stopped;

	public void AddRandomEventOfType(AudioEvent.AudioEventType type)
	{
		if(stopped || events == null || Time.time < busyUntil)
		{
			return;
		}
		List<AudioEvent> lines = events.items.FindAll(delegate(AudioEvent e) { return e.type == type; });
		if(lines.Count == 0)
		{
			return;
		}
		playing = lines[Random.Range(0, lines.Count)];
		if(playing.aClip == null)
		{
			playing.LoadAudio();
		}
		busyUntil = Time.time + playing.playLength;
		if(audio)
		{
			audio.clip = playing.aClip;
			audio.Play();
		}
	}

	void Stop()
	{
		stopped = true;
		if(audio)
		{
			audio.Stop();
		}
	}
}
