/*
 * Highlights a flag item: select scales it to 1.15 times its first-seen scale and shows its
 * texture in full colour; unselect restores the scale and greys the texture.
 */
using UnityEngine;

public class flagInformation : MonoBehaviour
{
	public string fileName;
	private Vector3 origScale = Vector3.zero;
	
	void Start ()
	{
	
	}

	void OnUnSelectItem()
	{
		// Capturing the scale only once stops repeated selects from compounding the 1.15 factor.
		if( origScale == Vector3.zero )
		{
			origScale = transform.localScale;
		}
		UITextureDynamic tex = transform.GetComponentInChildren<UITextureDynamic>();
		if( tex != null )
		{
			tex.TextureColor = new Color( 0.5f, 0.5f, 0.5f, 0.75f );
		}
		Debug.Log("unselcrted " + fileName);
		transform.localScale = origScale;
	}
	
	void OnSelectItem()
	{
		if( origScale == Vector3.zero )
		{
			origScale = transform.localScale;
		}
		UITextureDynamic tex = transform.GetComponentInChildren<UITextureDynamic>();
		if( tex != null )
		{
			tex.TextureColor = new Color( 1f, 1f, 1f, 1f );
		}
		transform.localScale = origScale * 1.15f;
		Debug.Log("selcrted " + fileName);
	}
}
