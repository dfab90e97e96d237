using UnityEngine;

/// <summary>
/// The car's boost: RelayGUIInput sends applyBoost(true) while the boost is held and false
/// otherwise. Pressing it plays the boost-up animation for boostTime seconds, releasing it the
/// boost-down one (DoBoostUpAnimation / DoBoostDownAnimation, e.g. CamelAnimation).
/// </summary>
public class ApplyBoost : MonoBehaviour
{
	public float boostTime = 1f;
	bool boosting;

	void applyBoost(bool on)
	{
		if(on == boosting)
		{
			return;
		}
		boosting = on;
		SendMessage(on ? "DoBoostUpAnimation" : "DoBoostDownAnimation", boostTime, SendMessageOptions.DontRequireReceiver);
	}
}
