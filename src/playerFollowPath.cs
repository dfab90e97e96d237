/*
 * Tracks one player transform along a chain of waypoint paths and scores how closely it follows
 * them. Start shows a single path. Each Update while enabled runs pathCheck. pathCheck projects
 * the player onto the current segment of the active wayPointsPath, steps the segment index forward
 * and passes a distance penalty to setLineScore. When the path reports completion it calls back
 * pathFinished, which reports the score and stops tracking; switchToNextPath then moves activation
 * to the next entry of paths. The static currentPlayer is read by wayPointsPath for gizmos, and
 * pathCheck notices a changed path through lastPath and resets all progress.
 */
using UnityEngine;

public class playerFollowPath : MonoBehaviour 
{	
	public Transform m_playerTransform = null;
	/// <summary>
	/// Setting a different transform restarts progress on the current path, so path must already
	/// hold a wayPointsPath when this is assigned.
	/// </summary>
	public Transform playerTransform
	{
		get	{ return m_playerTransform; }
		set 
		{ 
			if ( value != m_playerTransform )
			{
				m_playerTransform = value;
				resetPPath( path.GetComponent<wayPointsPath>() );
			}
		}
	}
	
	/// <summary>
	/// An entry may carry wayPointsPath itself or be a parent whose child carries it; getNextPath,
	/// switchPath and activatePath handle both shapes.
	/// </summary>
	public GameObject[] paths;

	public GameObject path;
	private GameObject lastPath = null;
		
	/// <summary>
	/// Index of the segment being followed, running from child currentPlace to child currentPlace +
	/// 1 of the path.
	/// </summary>
	public int currentPlace = 0;
	public float playerDist = 0f;
	public float playerAngle = 0f;
	public bool isInsidePath = false;
	
	public float startPathTime = 0;
	
	public float pathMinWidth = 0.5f;
	public float pathMaxWidth = 1.5f;
	public float failDistance = 2.0f;
	
	public float	StepSize = 0.2f;

	public float duration = -1.0f;

	public float pathDuration = -1.0f;
	
	public GameObject nodeOnPath = null;

	
	public bool inEditorDrawPaths = true;
	
	/// <summary>
	/// Seconds between the progress reports made by checkScore.
	/// </summary>
	public float checkProgressDuration = 1.0f;
	private float lastCheckTime = 0;
	private int lastCheckPlace = 0;
	
	void OnDrawGizmos()
	{
		// Also runs in the editor, so path gizmos can read this player's widths without entering
		// play mode.
		currentPlayer = this;
	}
	
	public static playerFollowPath currentPlayer = null;
	
	void Start()
	{
		if ( currentPlayer == null )
		{
			currentPlayer = this;
		}
		else if ( currentPlayer != this )
		{
			Debug.LogError( "more than ine player in the scene !!!" );
		}
		// Every listed path is hidden first so that only the chosen one is visible.
		for ( int i = 0 ;i < paths.Length ; ++i  )
		{
			if ( paths[i] )
			{
				paths[i].SetActiveRecursively( false );
			}
		}
		if ( path )
		{
			activatePath( path, true );
		}
		else if ( paths.Length > 0 )
		{
			path = getNextPath( -1 );
			if ( path )
			{
				activatePath( path, true );
			}
		}
	}
	
	/// <summary>
	/// Clears all progress and wipes the path's line scores; lastCheckTime is set to now so the
	/// first progress report comes one checkProgressDuration later.
	/// </summary>
	void resetPPath( wayPointsPath wpp )
	{
		currentPlace = 0;
		playerDist = 0;
		isInsidePath = false;
		isPathFinished = false;
		duration = -1f;
		lastCheckPlace = 0;
		pathDuration = wpp.pathDuration;
		lastCheckTime = Time.time;
		wpp.resetLines();
	}
	
	/// <summary>
	/// An index of -1 or the last index wraps to paths[0]; with three paths, index 1 gives paths[2]
	/// and index 2 gives paths[0]. If the entry has no wayPointsPath, its first child that has one
	/// is returned, else the entry itself.
	/// </summary>
	GameObject getNextPath( int index )
	{		
		GameObject nextPath = paths[ 0 ];
		if ( index != -1 && index < paths.Length - 1 )
		{
			nextPath = paths[ index + 1 ];
		}
		
		if ( nextPath == null )
		{
			return null;
		}
		
		if ( nextPath.GetComponent<wayPointsPath>() != null )
		{
			return nextPath;
		}
		
		for ( int i = 0 ; i < nextPath.transform.childCount ; ++i )
		{
			GameObject childPath = nextPath.transform.GetChild( i ).gameObject;
			if ( childPath.GetComponent<wayPointsPath>() != null )
			{
				return childPath;
			}
		}
		return nextPath;
	}
	/// <summary>
	/// crntPath matches an entry directly or through its parent; null is returned when neither
	/// matches.
	/// </summary>
	public GameObject switchPath( GameObject crntPath )
	{
		if ( crntPath == null )
		{
			return getNextPath( -1 );
		}
		
		
		for ( int i = 0 ;i < paths.Length ; ++i  )
		{
			if ( paths[ i ] == crntPath || paths[ i ] != null && paths[ i ].transform == crntPath.transform.parent )
			{
				return getNextPath( i );
			}
		}
		return null;
	}
	
	/// <summary>
	/// If aPath is a child of a listed entry, that parent is toggled instead, so the whole group
	/// shows or hides together.
	/// </summary>
	void activatePath( GameObject aPath, bool val )
	{
		for ( int i = 0 ;i < paths.Length ; ++i  )
		{
			if ( paths[ i ] == aPath )
			{
				break;
			}
			else if ( paths[ i ] != null && paths[ i ].transform == aPath.transform.parent )
			{
				aPath = paths[ i ];
			}
		}
		aPath.SetActiveRecursively( val );
	}
	
	void oldnewPathActivate( GameObject oldPath, GameObject newPath )
	{
		if ( oldPath )
		{
			activatePath( oldPath, false );
		}
		if ( newPath )
		{
			activatePath( newPath, true );
		}
	}
	
	/// <summary>
	/// Called by wayPointsPath.setLineScore. Score x is accuracy and y is the fraction done. The
	/// next path is only unlocked here; switching to it is left to switchToNextPath.
	/// </summary>
	public void pathFinished( GameObject fPath )
	{
		if ( fPath != path )
		{
			Debug.LogError( fPath + " not the current path! currect is :" + path );
			return;
		}
		Vector2 result = path.GetComponent<wayPointsPath>().score;
		string msg = string.Format( "accuracy : {0:F2}% done : {1:F2}%",
										result.x * 100,
										result.y * 100 );
		InitializeSystem initSystem = GameObject.Find ("MAIN").GetComponent<InitializeSystem>();
		GameObject nextPath = switchPath( path );
		if (initSystem != null) {
			initSystem.showFinalScore (result * 100, path);
			initSystem.unlockPath (nextPath);
		}
		isPathFinished = true;
		isEnabled = false;
	}
	
	public void switchToNextPath()
	{		
		GameObject nextPath = switchPath( path );
	
		oldnewPathActivate( path, nextPath );
				
		path = nextPath;
		
		setEnabled( true );
			
	}
	
	public void setEnabled( bool val )
	{
		isEnabled = val;
		activatePath( path, val );
	}
	
	/// <summary>
	/// Runs at most once per checkProgressDuration. It reports the segments passed since the last
	/// report, with accuracy scaled to percent and y left as a segment count.
	/// </summary>
	void checkScore()
	{
		if ( Time.time < lastCheckTime + checkProgressDuration )
		{
			return;
		}
		lastCheckTime = Time.time;
		wayPointsPath wpp = path.GetComponent<wayPointsPath>();
		Vector2 val = wpp.getPathScoreRange( lastCheckPlace, currentPlace );
	
		InitializeSystem initSystem = GameObject.Find ("MAIN").GetComponent<InitializeSystem>();
		if (initSystem != null) {
			val.x = val.x * 100f;	
			initSystem.showCurrentScore (val);
		}
											
		lastCheckPlace = currentPlace;
	}
	void pathCheck()
	{
		if ( path == null )
		{
			if ( lastPath )
			{
				lastPath.GetComponent<wayPointsPath>().currentPath = false;			
				lastPath = null;
			}
			
			return;
		}
		wayPointsPath wpp = path.GetComponent<wayPointsPath>();
		
		// A new path clears the old one's currentPath flag and restarts all progress.
		if ( lastPath != path )
		{
			if ( lastPath )
			{
				lastPath.GetComponent<wayPointsPath>().currentPath = false;			
			}
			lastPath = path;
			
			resetPPath( wpp );
		}
		
		// Elapsed time and facing error are refreshed every frame once inside, before the step
		// threshold below.
		if ( isInsidePath )
		{
			duration = Time.time - startPathTime;
			
			playerAngle = wpp.getPanDiff( currentPlace, playerTransform );
			checkScore();
		}
		wpp.currentPath = true;
		
		// Position is only re-evaluated after the player has moved StepSize; lastPlayerPos starts
		// at the origin.
		if ( Vector3.Distance( lastPlayerPos, playerTransform.position ) < StepSize )
		{
			return;
		}
		lastPlayerPos = playerTransform.position;
		
		
		Vector3 point1 = wpp.GetClosestLine( currentPlace , playerTransform );

		Vector3 point2;
		
		// The index moves forward by at most one segment per step, and only while currentPlace + 2
		// < childCount, so currentPlace + 1 is always a valid segment.
		if ( currentPlace + 2 < path.transform.childCount && isInsidePath)
		{
			point2 = wpp.GetClosestLine( currentPlace + 1, playerTransform ); 
			if ( Vector3.Distance( point2, playerTransform.position ) < Vector3.Distance( point1, playerTransform.position )  )
			{
				currentPlace ++;
				point1 = point2;
			}
		}
		
		playerDist = Vector3.Distance( point1, playerTransform.position );

		// The player enters the path only by coming within pathMaxWidth of the current segment;
		// until then nothing is scored.
		if ( !isInsidePath )
		{
			if ( playerDist <= pathMaxWidth )
			{
				isInsidePath = true;
				startPathTime = Time.time;
			}
			else
			{
				return;
			}
		}
		
		
		// Straying past failDistance wipes all progress and scores on this path.
		if ( playerDist > failDistance )
		{			
			resetPPath( wpp );
			return;
		}
		float score = 0;
		// Penalty is 0 within pathMinWidth and rises linearly to 1 at pathMaxWidth. With 0.5 and
		// 1.5, a distance of 1.0 gives 0.5 and a distance of 1.8 is capped at 1.
		if ( playerDist > pathMinWidth )
		{
			score = Mathf.Min( 1.0f, ( playerDist - pathMinWidth ) / ( pathMaxWidth - pathMinWidth ) );
		}
		
		wpp.setLineScore( currentPlace, score, this );
		
		// The marker sits on the closest point and shades from blue at no penalty to red at full
		// penalty.
		if ( nodeOnPath != null )
		{
			nodeOnPath.transform.position = point1;
			MeshRenderer meshrenderer = nodeOnPath.GetComponent<MeshRenderer>();
			if ( meshrenderer != null )
			{
				meshrenderer.renderer.material.color = Color.Lerp( Color.blue, Color.red, score );
			}
		}
	}
	
	private bool isPathFinished = false;
	private bool isEnabled = true;
	Vector3 lastPlayerPos = Vector3.zero;
	
	void Update()
	{	
		if ( isEnabled )
		{
			if ( m_playerTransform == null  )
			{
				return;
			}
			pathCheck();
		}
	}
	
}
