/*
 * Keeps command clones alive across scene loads through DontDestroyOnLoad.
 */
using UnityEngine;

public class CommandsRoot : MonoBehaviour {

    void Start()
    {
        DontDestroyOnLoad(this);
    }

}
