/*
 * Gives a surface collider a list of clips with volume modifiers, and picks one at random for a
 * footstep to play.
 */
using UnityEngine;

public class CollisionSoundEffect : MonoBehaviour {
    [System.Serializable]
    public class AudioClips
    {
        public AudioClip audioClip;
        //音量修正器
        public float volumeModifier = 1;
    }
    public AudioClips[] audioClips = new AudioClips[1];

    /// <summary>
    /// 获得音效
    /// </summary>
    public AudioClips getAudioRandClip()
    {
        if (audioClips.Length == 0)
            return null;
        // The int overload of Random.Range excludes its maximum, so idx lands on any element.
        int idx = Random.Range(0, audioClips.Length);   //随机音效
        if (audioClips[idx].audioClip == null)
            return null;
        return audioClips[idx];
    }
}
