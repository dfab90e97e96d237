/*
 * Marks a collider with a particle prefab that footsteps spawn on contact.
 */
using UnityEngine;

public class CollisionParticleEffect : MonoBehaviour {
    public GameObject effect;
}
