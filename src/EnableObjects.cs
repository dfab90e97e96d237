/*
 * On Start, sets every assigned object and its children active or inactive according to flag,
 * skipping empty slots.
 */
using UnityEngine;

public class EnableObjects : MonoBehaviour
{
    public GameObject[] objects;
    public bool flag = false;
    // Use this for initialization
    void Start()
    {
        foreach (GameObject obj in objects)
        {
            if (obj)
                obj.SetActiveRecursively(flag);
        }
    }
}
