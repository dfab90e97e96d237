/*
 * Reacts when this trigger enters another collider by spawning that collider's particle prefab and
 * playing one of its random clips on this object's audio source.
 */
using UnityEngine;

public class FootStepEffect : MonoBehaviour {
    public float baseFootAudioVolume = 1;      //脚掌声音

    /// <summary>
    /// 音效膨化
    /// </summary>
    public float soundEffectPitchRandomness = 0.05f;   //细微的差别
    //碰撞检测
    void OnTriggerEnter(Collider other)
    {
        //粒子效果
        CollisionParticleEffect collPar = other.GetComponent<CollisionParticleEffect>();
        if (collPar)
        {
            Object obj = Instantiate(collPar.effect, transform.position, transform.rotation);    //产生水花
            // The spawned effect is destroyed after 0.8 seconds.
            Destroy(obj, 0.8f);
        }

        //音效
        CollisionSoundEffect collSound = other.GetComponent<CollisionSoundEffect>();
        if (collSound)
        {
            CollisionSoundEffect.AudioClips audioClip = collSound.getAudioRandClip();
            if(audioClip != null)
            {
                //随机音效
                audio.clip = audioClip.audioClip;
                // With a modifier of 0.5 and a base of 1, the volume is 0.5; the pitch then lands
                // between 0.95 and 1.05 by default.
                audio.volume = audioClip.volumeModifier * baseFootAudioVolume;
                //音效细节
                audio.pitch = Random.Range(1 - soundEffectPitchRandomness, 1 + soundEffectPitchRandomness);
                audio.Play();
            }

        }
    }
    /// <summary>
    /// Runs when the component is added or reset in the editor, so that OnTriggerEnter can fire.
    /// </summary>
    void Reset()
    {
        rigidbody.isKinematic = true;
        collider.isTrigger = true;
    }
}
