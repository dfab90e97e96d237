/*
 * Describes one sound cue: a Resources path, the loaded AudioClip, a category from AudioEventType,
 * a priority, timing values and blend intervals. LoadAudioFromFile or LoadAudio loads the clip and
 * copies its length into playLength and expireTime. The copy constructor duplicates an entry field
 * by field, and GetString turns a type into a display name.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AudioEvent
{
    #region Definitions

    public enum AudioEventType { Boost, Overtaking, BeforeRace, StartingRace,
        AfterStartingRace, Distance25, Distance50, Distance75, Distance99,
        AfterCrossing, Specific, General, Blend, Timer, Lap, Checkpoint}

    #endregion



    #region Public Attributes
    public string key;

    public string filename;

    public int priority = 0;

    public AudioClip aClip;

    public AudioEventType type;

    /// <summary>
    /// Starts at 0 and becomes the clip length in seconds after a successful load.
    /// </summary>
    public float expireTime = 0;

    public float playLength = 0;

    public float[] blendIntervals;

    #endregion

    #region Public Methods
    public AudioEvent()
    {

    }
    /// <summary>
    /// Field-by-field copy; blendIntervals and aClip are references, so the copy shares the same
    /// array and clip with e.
    /// </summary>
    public AudioEvent(AudioEvent e)
    {
        key = e.key;
        filename = e.filename;
        priority = e.priority;
        aClip = e.aClip;
        type = e.type;
        expireTime = e.expireTime;
        playLength = e.playLength;
        blendIntervals = e.blendIntervals;
    }

    public void LoadAudioFromFile(string f)
    {
        filename = f;
        LoadAudio();
    }

    public void LoadAudio()
    {
        // Resources.Load expects forward slashes, so backslash separators are converted, and the
        // converted path is kept in filename.
        filename = filename.Replace("\\", "/");
        aClip = Resources.Load(filename, typeof(AudioClip)) as AudioClip;

        // When no clip is found, playLength and expireTime keep their previous values; the message
        // is logged only when a Manager exists and its Release flag is off.
        if (aClip == null)
        {
            if(Manager.Instance != null && !Manager.Instance.Release)
            {
                Debug.Log("No clip found.");
            }
            return;
        }

        playLength = aClip.length;
        expireTime = aClip.length;
    }

    public static string GetString(AudioEventType t)
    {
        // Each of the 16 enum values maps to its own name, so Distance50 gives "Distance50"; only
        // an integer cast outside the enum falls through to this default.
        string type = "Unknown type";
        if (t == AudioEventType.General)
            type = "General";
        else if (t == AudioEventType.Specific)
            type = "Specific";
        else if (t == AudioEventType.Blend)
            type = "Blend";
        else if (t == AudioEventType.BeforeRace)
            type = "BeforeRace";
        else if (t == AudioEventType.StartingRace)
            type = "StartingRace";
        else if (t == AudioEventType.AfterStartingRace)
            type = "AfterStartingRace";
        else if (t == AudioEventType.Distance25)
            type = "Distance25";
        else if (t == AudioEventType.Distance50)
            type = "Distance50";
        else if (t == AudioEventType.Distance75)
            type = "Distance75";
        else if (t == AudioEventType.Distance99)
            type = "Distance99";
        else if (t == AudioEventType.AfterCrossing)
            type = "AfterCrossing";
        else if (t == AudioEventType.Boost)
            type = "Boost";
        else if (t == AudioEventType.Overtaking)
            type = "Overtaking";
        else if (t == AudioEventType.Timer)
            type = "Timer";
        else if (t == AudioEventType.Lap)
            type = "Lap";
        else if (t == AudioEventType.Checkpoint)
            type = "Checkpoint";
        return type;
    }


    #endregion
}
