/*
 * Left or right arrow for the grid named arenaGrid. A click moves the UIGridSelected selection one
 * child in the chosen direction. At either end it shifts the grid by boarderShift instead.
 */
using UnityEngine;

public class telvabex_arena_nextButton : MonoBehaviour
{
	public enum NextType {Left, Right};
	public NextType type;
	public float boarderShift;
	
	private GameObject arenaGrids;
	
	Vector3 temp;
	
	// Use this for initialization
	void Start()
	{
		// Looked up once; if it is missing, every click does nothing.
		arenaGrids = GameObject.Find( "arenaGrid" );
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
	
	void OnClick()
	{
		if( arenaGrids )
		{
			UIGridSelected gridSelect = arenaGrids.GetComponent<UIGridSelected>();
			if( gridSelect )
			{
				GameObject selected = gridSelect.Selected;
				for( int i = 0; i < arenaGrids.transform.childCount; i++ )
				{
					
					// Compares against the selection captured before the loop, so a selection
					// changed mid-loop does not match a second time.
					if( arenaGrids.transform.GetChild( i ).gameObject == selected )
					{
						if( type == NextType.Right )
						{
							// Min clamps at the last child. When the result equals the current
							// selection, the end has been reached, and the grid moves left.
							int nextIndex = Mathf.Min( i + 1, arenaGrids.transform.childCount - 1 );
							GameObject tar = arenaGrids.transform.GetChild( nextIndex ).gameObject;
							
							if( tar != gridSelect.Selected )
							{
								gridSelect.Selected = tar;
							}
							else
							{
								temp = arenaGrids.transform.position;
								temp.x -= boarderShift;
								arenaGrids.transform.position = temp;
							}
						}
						else
						{
							// Max clamps at index 0; at the first child the grid moves right
							// instead.
							GameObject tar = arenaGrids.transform.GetChild( Mathf.Max( i - 1, 0 ) ).gameObject;
							
							if( tar != gridSelect.Selected )
							{
								gridSelect.Selected = tar;
							}
							else
							{
								temp = arenaGrids.transform.position;
								temp.x += boarderShift;
								arenaGrids.transform.position = temp;
							}
						}
					}
				}
			}
		}
	}
}
