/*
 * Scales the child "foreground" along x by Progress read as a percentage, e.g. 25 gives a quarter
 * of its first-seen x scale. Children and that scale are captured on the first assignment.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour {
	
	
	
	Transform background;
	Transform foreground;
	
	Vector3 orginalForegroundPosition;
	Vector3 orginalForegroundScale;
	
	Vector3 foregroundDirection;
	
	/// <summary>
	/// The default 50 has no visible effect until Progress is set.
	/// </summary>
	int progress = 50;
	
	
	public int Progress
	{
		get
		{
			return progress;
		}
		set
		{
			progress = value;
			setProgress();
		}
	}
	
	void setProgress()
	{
		if(background == null)
		{
			background = transform.FindChild("background");
			foreground = transform.FindChild("foreground");
			
			orginalForegroundScale = foreground.localScale;
			orginalForegroundPosition = foreground.localPosition;	
			
			
			foregroundDirection = foreground.right;
		}
		Vector3 scale = foreground.localScale;
		scale.x = orginalForegroundScale.x * progress * 0.01f;
		foreground.localScale = scale;
	}
	
}
