/*
 * Defines a path by its ordered child transforms, where segment i runs from child i to child i +
 * 1. For each segment it keeps the lowest and highest penalty passed in by playerFollowPath. A
 * segment's score is the midpoint of the two, or -1 while unvisited, and the scores roll up into
 * accuracy and completion. An orientation curve gives the facing expected along the path, to
 * compare with the player's rotation. Debug lines, gizmos and a GUIText readout are drawn from
 * these scores. linesScores only exists after resetLines, which Start and
 * playerFollowPath.resetPPath call, so score queries need one of those first.
 */
using UnityEngine;

public class wayPointsPath : MonoBehaviour 
{
	/// <summary>
	/// Set each frame by the tracker for the active path. It turns unvisited segments yellow and
	/// pins the readout near the top left.
	/// </summary>
	public bool currentPath = false;
	
	/// <summary>
	/// Static toggles shared by every path; sDrawSpeeds draws the speed view in place of DrawLines.
	/// </summary>
	public static bool sDrawSpeeds = true;
	public static bool sDrawRanges = true;
	public static bool sDrawPathDirection = true;
	public static bool sDrawPathOrientation = true;
	
	public bool enableOrientation = true;
	
	public float pathDuration = 1.0f;
	
	/// <summary>
	/// Maps curve time to a pan angle in degrees, added to each segment's direction.
	/// </summary>
	public AnimationCurve pathOrienationCurve = defaultCurve();
	
	[HideInInspector]
	public float pathOrienation = 0;
	[System.Serializable]
	public class AnimEvent
	{
		public string functionName;
		public string stringParameter;
		public float time;
	}
	
	[HideInInspector]
	public AnimEvent[] pathEvents = new AnimEvent[ 1 ];
	
	public bool enableRender = true;
	
	/// <summary>
	/// The starting values give min &gt; max, which marks a segment as not yet visited.
	/// </summary>
	private class lineScore
	{
		public float minScore = 10000;
		public float maxScore = -1;
	}
	
	private lineScore[] linesScores;
	
	public Vector2 score
	{
		get 
		{ 
			return getPathScore();
		}
	}
	
	private bool mScored = false;
	private float mLastEvalTime = 0;

	void Start()
	{
		resetLines();
		
		currentPath = false;
		
		if ( animation != null )
		{
			animation.enabled = false;
			animation.playAutomatically = false;
		}
	}
	
	public void resetLines()
	{
		mScored = false;
		mLastEvalTime = 0;
		// There is one entry per child, though only childCount - 1 segments exist; the score
		// totals loop to Length - 1, so the extra entry is left out.
		linesScores = new lineScore[ transform.childCount ];
		for ( int lineIndex = 0 ; lineIndex < linesScores.Length ; ++ lineIndex )
		{
			linesScores[ lineIndex ] = new lineScore();
		}
	}
	
	static AnimationCurve defaultCurve()
	{
		AnimationCurve curve = new AnimationCurve();
		curve.AddKey( 0.0f, 0.0f );
		curve.AddKey( 10.0f, -0.0f );
		return curve;
	}
	
	Color lineColor = Color.white;
	void drawLine( Vector3 p1, Vector3 p2 )
	{
		if ( Application.isPlaying )
		{
			Debug.DrawLine( p1, p2, lineColor );
		}
		else
		{
			Gizmos.color = lineColor;
			Gizmos.DrawLine( p1, p2 );
		}	
	}

	
	void showMessage( string val )
	{
		print( "++++++++++++" + val);
	}
	
	float getLineCurveTime( int lineIndex )
	{
		if ( pathOrienationCurve == null  )
		{
			return 0;
		}
		float lastTime = pathOrienationCurve.keys[ pathOrienationCurve.length - 1].time;
		return lastTime * lineIndex / transform.childCount;
	}
	
	/// <summary>
	/// mLastEvalTime only moves forward when executeEvent returns true.
	/// </summary>
	void executeLineEvent( int lineIndex )
	{
		float t = getLineCurveTime( lineIndex );
		
		if ( t > mLastEvalTime )
		{
			if ( executeEvent( mLastEvalTime, t ) )
			{
				mLastEvalTime = t;
			}
		}
	}
	
	bool executeEvent( float start, float end )
	{
		return false;
	}
	
	float getPanValue( int lineIndex )
	{
		if ( pathOrienationCurve == null  )
		{
			return 0;
		}
		float t = getLineCurveTime( lineIndex );
		return pathOrienationCurve.Evaluate( t );
	}
	
	/// <summary>
	/// For each segment it draws a score-coloured line, magenta orientation ticks and a green
	/// direction chevron at the midpoint. While a player is registered it also adds blue, red and
	/// black side bands at the player's min width, max width and fail distance.
	/// </summary>
	void DrawLines()
	{
		if ( transform.childCount <= 1 )
		{
			return;
		}
		
		Transform point1 = transform.GetChild( 0 );
		
		for ( int pathIndex = 1 ; pathIndex < transform.childCount ; ++ pathIndex )
		{
			Transform point2 = transform.GetChild( pathIndex );
			float pan = getPanValue( pathIndex - 1 );
			lineColor = getLineColor( pathIndex - 1 );
			
			drawLine( point1.position, point2.position );
			Vector3 rr = point1.position - point2.position;
			Quaternion rot = Quaternion.LookRotation( rr );
			// rr is reused here as the segment midpoint.
			rr = point2.position + rr * 0.5f;
			lineColor = Color.magenta;
			Quaternion q = rot * Quaternion.AngleAxis( 0 + pan + 45, Vector3.up ); 
			Vector3 d = rr + q * Vector3.forward * 0.5f;
			if ( sDrawPathOrientation )
			{
				drawLine( rr, d );
			
				q = rot * Quaternion.AngleAxis( 0 + pan - 45, Vector3.up );
				d = rr + q * Vector3.forward * 0.5f;
				drawLine( rr, d );
			}
			
			if ( sDrawPathDirection )
			{
				lineColor = Color.green;
				q = rot * Quaternion.AngleAxis( 45, Vector3.up );
				d = rr + q * Vector3.forward * 0.1f;
				drawLine( rr, d );
			
				q = rot * Quaternion.AngleAxis( -45, Vector3.up );
				d = rr + q * Vector3.forward * 0.1f;
				drawLine( rr, d );
			}
			
			if ( playerFollowPath.currentPlayer && sDrawRanges )
			{
				lineColor = Color.blue;
				
				// Side offsets use the same joint averaging as the flame mesh, so bands stay
				// joined at corners.
				Quaternion roll = rot * Quaternion.AngleAxis( 90, Vector3.up );
				
				Quaternion roll2 = roll;
				
				if ( pathIndex < transform.childCount - 1 )
				{
					Transform point3 = transform.GetChild( pathIndex + 1 );
					
					Vector3 r2 = point2.position - point3.position;
					
					Quaternion rot2 = Quaternion.LookRotation(r2);
					
					roll2 = Quaternion.Lerp( rot, rot2, 0.5f ) * Quaternion.AngleAxis( 90, Vector3.up );
				}
				
				if ( pathIndex > 1 )
				{
					Transform point0 = transform.GetChild( pathIndex - 2 );
					
					Vector3 pr0 = point0.position - point1.position;
					
					Quaternion rot0 = Quaternion.LookRotation( pr0 );
					
					
					roll = Quaternion.Lerp( rot, rot0, 0.5f ) * Quaternion.AngleAxis( 90, Vector3.up );
				}
				
				d = roll * Vector3.forward * playerFollowPath.currentPlayer.pathMinWidth;
				Vector3 d2 = roll2 * Vector3.forward * playerFollowPath.currentPlayer.pathMinWidth;
				drawLine( point1.position + d, point2.position + d2 );
				drawLine( point1.position - d, point2.position - d2 );
				
				lineColor = Color.red;
				
				
				d = roll * Vector3.forward * playerFollowPath.currentPlayer.pathMaxWidth;
				d2 = roll2 * Vector3.forward * playerFollowPath.currentPlayer.pathMaxWidth;

				drawLine( point1.position + d, point2.position + d2 );
				drawLine( point1.position - d, point2.position - d2 );
				
				lineColor = Color.black;
				
				
				d = roll * Vector3.forward * playerFollowPath.currentPlayer.failDistance;
				d2 = roll2 * Vector3.forward * playerFollowPath.currentPlayer.failDistance;
				drawLine( point1.position + d, point2.position + d2 );
				drawLine( point1.position - d, point2.position - d2 );
			}
			
			point1 = point2;
		}
	}
	/// <summary>
	/// Colours each segment by the curve value at the cumulative distance, divided by 100; a value
	/// of 50 gives the colour halfway from red to blue.
	/// </summary>
	void DrawSpeeds()
	{
		if ( transform.childCount <= 1 )
		{
			return;
		}
		
		Transform point1 = transform.GetChild( 0 );
		float d = 0;
		for ( int pathIndex = 1 ; pathIndex < transform.childCount ; ++ pathIndex )
		{
			Transform point2 = transform.GetChild( pathIndex );
			 d += Vector3.Distance( point1.position, point2.position );
			lineColor = Color.Lerp( Color.red, Color.blue, pathOrienationCurve.Evaluate( d ) / 100.0f );			
			drawLine( point1.position, point2.position );
	
			point1 = point2;
		}
	}

	/// <summary>
	/// Drawing is skipped when the registered player has inEditorDrawPaths off.
	/// </summary>
	void OnDrawGizmos()
	{
		if ( !enabled )
		{
			return;
		}
		if ( playerFollowPath.currentPlayer && !playerFollowPath.currentPlayer.inEditorDrawPaths )
		{
			return;
		}
		if ( sDrawSpeeds )
		{
			DrawSpeeds();
		}
		else if ( enableRender )
		{
			DrawLines();
		}
	}
	
	public float getPathLength()
	{
		if ( transform.childCount < 2 )
		{
			return 0;
		}
		float result = 0;
		
		Transform point1 = transform.GetChild( 0 );
		
		for ( int pathIndex = 1 ; pathIndex < transform.childCount ; ++ pathIndex )
		{
			Transform point2 = transform.GetChild( pathIndex );
			
			result += Vector3.Distance( point1.position, point2.position );
			
			point1 = point2;
		}
		
		return result;
	}
	
	/// <summary>
	/// Plain average of all child positions.
	/// </summary>
	Vector3 getPathCenter()
	{
		Vector3 result = Vector3.zero;
		
		for ( int pathIndex = 0 ; pathIndex < transform.childCount ; ++ pathIndex )
		{
			Transform point2 = transform.GetChild( pathIndex );
			
			result += point2.position / ( float )( transform.childCount );
		}
		
		return result;
	}
	
	/// <summary>
	/// Sums scored segments from the start until the first unvisited one. x is 1 minus the mean
	/// penalty and y is the scored fraction. With four segments scored 0.2, 0.4, then -1: x = 1 -
	/// 0.3 = 0.7 and y = 2 / 4 = 0.5.
	/// </summary>
	Vector2 getPathScore()
	{
		Vector2 result = Vector2.zero;
		for ( int lineIndex = 0 ; lineIndex < linesScores.Length - 1 ; ++lineIndex )
		{
			float r = getLineScore( lineIndex );
			if ( r >= 0 )
			{
				result.x += r;
			}
			else
			{
				break;
			}
			result.y += 1;
		}
		if ( result.y > 0 )
		{
			result.x /= result.y;
			result.x = 1 - result.x;
			result.y /= linesScores.Length - 1;
		}
		return result;
	}
	
	/// <summary>
	/// Same accumulation over [start, end), but y stays a count. When end &lt;= start the result is
	/// zero.
	/// </summary>
	public Vector2 getPathScoreRange( int start, int end )
	{
		start = Mathf.Max( 0, start );
		
		Vector2 result = Vector2.zero;
		for ( int lineIndex = start ; lineIndex < end ; ++lineIndex )
		{
			float r = getLineScore( lineIndex );
			if ( r >= 0 )
			{
				result.x += r;
			}
			else
			{
				break;
			}
			result.y += 1;
		}
		if ( result.y > 0 )
		{
			result.x /= result.y;
			result.x = 1 - result.x;
		}
		return result;
	}
	


	/// <summary>
	/// Projects P onto line AB with t = dot(AP, AB) / |AB|², optionally clamped to [0, 1]. With
	/// A(0,0,0), B(2,0,0) and P(3,1,0), t = 1.5 is clamped to 1, giving B.
	/// </summary>
	public static Vector3 GetClosestPoint( Vector3 A, Vector3 B, Vector3 P, bool segmentClamp )
	{
	    Vector3 AP = P - A;       //Vector from A to P   
	    Vector3 AB = B - A;       //Vector from A to B  
	
	    float magnitudeAB = AB.sqrMagnitude;     //Magnitude of AB vector (it's length squared)     
	    float ABAPproduct = Vector3.Dot( AP, AB );    //The DOT product of a_to_p and a_to_b     
	    float distance = ABAPproduct / magnitudeAB; //The normalized "distance" from a to your closest point  
	

		if ( segmentClamp ) 
		{
			if ( distance < 0 )
		    {
		        distance = 0;
		    }
		    else if ( distance > 1 )
		    {
		        distance = 1;
		    }
		}
		
	    Vector3 result = A + AB * distance;
		
		return result;
	}
	/// <summary>
	/// lineIndex + 1 must be a valid child index.
	/// </summary>
	public Vector3 GetClosestLine( int lineIndex, Transform player )
	{
		Transform point1 = transform.GetChild( lineIndex );
      
        Transform point2 = transform.GetChild( lineIndex + 1 );

		return GetClosestPoint( point1.position, point2.position, player.position, true );
	}
	
	public void drawLine( int lineIndex)
	{
		lineColor = Color.green;
		Transform point1 = transform.GetChild( lineIndex );
      
        Transform point2 = transform.GetChild( lineIndex + 1 );
		drawLine( point1.position, point2.position );
	}
	
	/// <summary>
	/// For the last segment this wraps to segment 0's score.
	/// </summary>
	float getNextLineScore( int lineIndex )
	{
		if ( lineIndex < transform.childCount - 2 )
		{
			return getLineScore( lineIndex + 1 );
		}
		return getLineScore( 0 );
	}
	
	
	/// <summary>
	/// LookRotation faces back along the segment, so adding 180 + pan gives the expected facing in
	/// the travel direction. The result is the angle in degrees, 0 to 180, to the player's
	/// rotation.
	/// </summary>
	public float getPanDiff( int lineIndex, Transform player )
	{		
		float pan = getPanValue( lineIndex );
		Transform point1 = transform.GetChild( lineIndex );
		
		Transform point2 = transform.GetChild( lineIndex + 1 );
		
		Vector3 diff = point1.position - point2.position;
		
		Quaternion q = Quaternion.LookRotation( diff ) * Quaternion.AngleAxis( 180 + pan, Vector3.up );
		return Quaternion.Angle( q, player.rotation );
	}
	
	/// <summary>
	/// Past 30 degrees of facing error, the score is averaged with (panDiff - 30) / 150, which
	/// reaches 1 at 180 degrees; 0.2 at 90 degrees becomes (0.2 + 0.4) / 2 = 0.3. Min and max then
	/// widen. Completion fires once the next segment already has a score, or segment 0 on the last
	/// segment. mScored blocks repeats until resetLines.
	/// </summary>
	public void setLineScore( int lineIndex, float score, playerFollowPath player )
	{
		if ( enableOrientation )
		{
			float panDiff = getPanDiff( lineIndex, player.playerTransform );
			if ( panDiff > 30 )
			{
				score = ( score + ( panDiff - 30 ) / 150 ) / 2;
			}
		}
		
		if ( linesScores[ lineIndex ].minScore > score )
		{
			linesScores[ lineIndex ].minScore = score;
		}
		
		if ( linesScores[ lineIndex ].maxScore < score )
		{
			linesScores[ lineIndex ].maxScore = score;
		}
		
		executeLineEvent( lineIndex );
		
		if ( !mScored && getNextLineScore( lineIndex ) != -1 )
		{
			mScored = true;
			player.pathFinished( this.gameObject );
		}
	}
	
	/// <summary>
	/// White when scores are missing or out of range; an unvisited segment on the current path is
	/// yellow, otherwise the colour goes from blue to red by the midpoint score.
	/// </summary>
	public Color getLineColor( int lineIndex )
	{
		if ( linesScores == null || lineIndex >= linesScores.Length )
		{
			return Color.white;
		}
		float minScore = linesScores[ lineIndex ].minScore;
		float maxScore = linesScores[ lineIndex ].maxScore;		
		if ( minScore > maxScore )
		{
			if ( currentPath )
			{
				return Color.yellow;
			}
			return Color.white;
		}
		return Color.Lerp( Color.blue, Color.red, ( minScore + maxScore ) * 0.5f );
	}
	
	/// <summary>
	/// No bounds check: lineIndex must be below linesScores.Length. It returns -1 until the segment
	/// has been scored.
	/// </summary>
	public float getLineScore( int lineIndex )
	{
		float minScore = linesScores[ lineIndex ].minScore;
		float maxScore = linesScores[ lineIndex ].maxScore;		
		if ( minScore > maxScore )
		{
			return -1;
		}
		return ( minScore + maxScore ) * 0.5f;
	}
	
	/// <summary>
	/// The current path's readout sits at a fixed screen spot; other paths place theirs at their
	/// projected centre.
	/// </summary>
	void OnGUI()
	{
		if ( !guiText )
		{
			return;
		}
		if ( !enableRender )
		{
			guiText.text = string.Empty;
			return;
		}
		if ( currentPath )
		{
			guiText.pixelOffset = new Vector2( 100, Screen.height - 50 );
		}
		else
		{
			Vector3 pos = getPathCenter();
			pos = Camera.main.WorldToScreenPoint( pos );
			guiText.pixelOffset = new Vector2( pos.x, pos.y );
		}
		
		Vector2 val = getPathScore();
		guiText.text = string.Format( "accuracy : {0:F2}% done : {1:F2}%",
										val.x * 100,
										val.y * 100 );
	}
	
	// Update is called once per frame
	
	void Update ()
	{		
	}
}
