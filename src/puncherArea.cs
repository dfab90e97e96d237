using UnityEngine;

/// <summary>
/// A puncture zone on the track. puncheredWheel is the index of the car's flat wheel, -1 while no
/// wheel is flat; the controls pull the steering toward it.
/// </summary>
public class puncherArea : MonoBehaviour
{
	public static int puncheredWheel = -1;
}
