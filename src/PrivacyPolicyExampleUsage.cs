/*
 * Creates one unrotated instance of the assigned prefab at the world origin on Start.
 */
using UnityEngine;

[System.Serializable]
public class PrivacyPolicyExampleUsage : MonoBehaviour
{
    public GameObject PrivacyPolicyPrefab;
	
    public virtual void Start ()
    {
         Instantiate(PrivacyPolicyPrefab, Vector3.zero, Quaternion.identity);
    }
}
