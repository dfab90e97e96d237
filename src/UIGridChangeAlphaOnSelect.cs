/*
 * Fades a UI group on grid selection messages. OnSelectItem sets the alpha of every UISprite and
 * UILabel under target, or under this object when target is unset, to selectedAlpha.
 * OnUnSelectItem sets it to unselectedAlpha. RGB is kept.
 */
using UnityEngine;

public class UIGridChangeAlphaOnSelect : MonoBehaviour
{
	public GameObject target;
	public float selectedAlpha;
	public float unselectedAlpha;
	
	// Use this for initialization
	void Start()
	{
	
	}

	void OnSelectItem()
	{
		// enabled mirrors selection: true while selected, false after unselect.
		enabled = true;
		GameObject tar = target ? target : gameObject;
		UISprite[] allSprites = tar.GetComponentsInChildren<UISprite>();
		foreach( UISprite sprite in allSprites )
		{
			// Color is a struct, so a new value is assigned instead of editing alpha in place.
			sprite.color = new Color( sprite.color.r, sprite.color.g, sprite.color.b, selectedAlpha );
		}

		UILabel[] allLabels = tar.GetComponentsInChildren<UILabel>();
		foreach( UILabel label in allLabels )
		{
			label.color = new Color( label.color.r, label.color.g, label.color.b, selectedAlpha );
		}

	}
	void OnUnSelectItem()
	{
		enabled = false;
		GameObject tar = target ? target : gameObject;
		UISprite[] allSprites = tar.GetComponentsInChildren<UISprite>();
		foreach( UISprite sprite in allSprites )
		{
			sprite.color = new Color( sprite.color.r, sprite.color.g, sprite.color.b, unselectedAlpha );
		}

		UILabel[] allLabels = tar.GetComponentsInChildren<UILabel>();
		foreach( UILabel label in allLabels )
		{
			label.color = new Color( label.color.r, label.color.g, label.color.b, unselectedAlpha );
		}
	}

}
