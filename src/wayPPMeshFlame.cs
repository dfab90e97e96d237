/*
 * Builds a flame-shaped ribbon mesh along the child waypoints of the wayPointsPath on the same
 * object, rebuilding it each Update and on gizmo draw. With checkScore on, it covers only the
 * leading run of segments that already have a score and rebuilds only when that count changes. In
 * that mode each segment's flame size shrinks as its penalty grows. With checkScore off, every
 * segment is drawn at full size. Each segment becomes four triangles, two on each side of the
 * path, sharing the base edge along the waypoints.
 */
using UnityEngine;

[RequireComponent( typeof(wayPointsPath) )]

public class wayPPMeshFlame : MonoBehaviour 
{	
	public float width = 1.0f;
	public float height = 1.0f;
	
	public float maxUValue = 1.0f;
	public float vFactor = 1.0f;
	
	public Vector3 flameOffset = Vector3.zero;
	
	public Material material;
	
	public bool checkScore = true;
	
	private float lastPathLength;
	/// <summary>
	/// Segment count used by the last build; an unchanged count skips the rebuild when checkScore
	/// is on.
	/// </summary>
	public int lastPathCount;
	
	private wayPointsPath wpp;
		
	/// <summary>
	/// Creates the MeshFilter and MeshRenderer only when missing; generateMesh needs the MeshFilter
	/// to exist.
	/// </summary>
	void Start()
	{
		if ( GetComponent<MeshFilter>() == null )
		{
			Mesh m = new Mesh();
			m.name = "testMesh";
			
			m.Clear();
			
			MeshFilter mf = ( MeshFilter )gameObject.AddComponent( typeof(MeshFilter) );
			mf.mesh = m;
			
			MeshRenderer  mr = ( MeshRenderer )gameObject.AddComponent( typeof(MeshRenderer) );
			mr.renderer.material = material;
		}
		wpp = GetComponent<wayPointsPath>();
	}
	
	/// <summary>
	/// Sum of the distances between consecutive children; 0 with fewer than two.
	/// </summary>
	float getPathLength()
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
	
	private float lastUTime;
	
	/// <summary>
	/// Counts consecutive scored segments from the start, stopping at the first unvisited one (-1).
	/// Scores 0.2, 0.0, -1, 0.3 give 2.
	/// </summary>
	int getPathCount()
	{
		if ( transform.childCount < 2 )
		{
			return 0;
		}
		int result = 0;
		
		for ( int pathIndex = 0 ; pathIndex < transform.childCount - 1 ; ++ pathIndex )
		{
			if ( wpp != null && wpp.getLineScore( pathIndex ) < 0 )
			{
				break;
			}
			++result;
		}
		
		
		return result;
	}
	
	
	
	void generateMesh() 
	{
		if ( transform.childCount < 2 )
		{
			return;
		}
		
		
		int pathCount;
		if ( checkScore )
		{
			pathCount = getPathCount();
			if ( pathCount == lastPathCount )
			{
				return;
			}
			
			lastPathCount = pathCount;
		}
		else
		{
			// The loop below then runs pathIndex from 1 to childCount - 1, covering every segment.
			lastPathCount = transform.childCount;
		}
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		
		mesh.Clear();
		
		// Each segment uses twelve vertices: four triangles with three vertices each and none
		// shared. Each vertex appears once in the triangle list, so both arrays have this size.
		int vertexCount = lastPathCount * 3 * 4;
		
		Vector3[] vertices = new Vector3[vertexCount];
            
        int[] triangles = new int[vertexCount];
   
        Vector2[] uv = new Vector2[vertexCount];
		
        Transform point1 = transform.GetChild( 0 );
		int vertexIndex = 0;
		
		float U1 = 0;
		
		float flameScale = 0;
		for ( int pathIndex = 1 ; pathIndex < lastPathCount + ( checkScore ? 1 : 0 ) ; ++ pathIndex )
		{
			// A lower penalty gives a bigger flame, and any target below 0.9 is halved. A score of
			// 0.3 gives 0.7, which then becomes 0.35.
			float targetScale = checkScore && wpp != null ? 1 - wpp.getLineScore( pathIndex - 1 ) : 1;
			if ( targetScale < 0.9 )
			{
				targetScale /= 2;
			}
			
			// The size moves halfway toward the target per segment and starts at 0, so the first
			// segment shows half its target.
			flameScale = Mathf.Lerp( flameScale, targetScale, 0.5f );
			
            Transform point2 = transform.GetChild( pathIndex );
            Vector3 rr = point1.position - point2.position;
			Quaternion rot = Quaternion.LookRotation( rr );
			
			
			
			
			// Turns the segment direction 90 degrees about up to get the side axis. At inner
			// joints this axis is averaged with the neighbouring segment, so adjacent pieces meet
			// without a gap.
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
			
			// U advances by the squared segment length times vFactor; a 2-unit segment with
			// vFactor 1 advances U by 4.
			float length = rr.sqrMagnitude;
			
			float U2 = U1 + length * vFactor;
			
			Vector3 p1Vec = roll * Vector3.up * height * flameScale; 
			Vector3 p2Vec = roll2 * Vector3.up * height * flameScale;
			
			Vector3 wVec1 = roll * Vector3.forward * -width * flameScale;
			Vector3 wVec2 = roll2 * Vector3.forward * -width * flameScale;
			
			Vector3 pw1 = p1Vec + wVec1;
			Vector3 pw2 = p2Vec + wVec2;       
            vertices[vertexIndex + 0] = point1.position + pw1 + flameOffset;
            vertices[vertexIndex + 1] = point2.position + pw2 + flameOffset ;
            vertices[vertexIndex + 2] = point1.position  + flameOffset ;
            
            // The index order is reversed here compared with the mirrored pair below, so the two
            // sides have opposite winding.
            triangles[vertexIndex + 2] = vertexIndex + 0;
            triangles[vertexIndex + 1] = vertexIndex + 1;
            triangles[vertexIndex + 0] = vertexIndex + 2;
            
            uv[vertexIndex + 0] = new Vector2( U1, maxUValue );
            uv[vertexIndex + 1] = new Vector2( U2, maxUValue );
            uv[vertexIndex + 2] = new Vector2( U1, 0 );
            
            vertexIndex += 3;
            
            vertices[vertexIndex + 0] = point2.position + pw2 + flameOffset;
            vertices[vertexIndex + 1] = point2.position + flameOffset;
            vertices[vertexIndex + 2] = point1.position + flameOffset;
            
            triangles[vertexIndex + 2] = vertexIndex + 0;
            triangles[vertexIndex + 1] = vertexIndex + 1;
            triangles[vertexIndex + 0] = vertexIndex + 2;
            
            uv[vertexIndex + 0] = new Vector2( U2, maxUValue );
            uv[vertexIndex + 1] = new Vector2( U2, 0 );
            uv[vertexIndex + 2] = new Vector2( U1, 0 );
			
			vertexIndex += 3;
			
			pw1 = p1Vec - wVec1;
            pw2 = p2Vec - wVec2;      
            vertices[vertexIndex + 0] = point1.position + pw1 + flameOffset;
            vertices[vertexIndex + 1] = point2.position + pw2 + flameOffset;
            vertices[vertexIndex + 2] = point1.position  + flameOffset;
            
            triangles[vertexIndex + 0] = vertexIndex + 0;
            triangles[vertexIndex + 1] = vertexIndex + 1;
            triangles[vertexIndex + 2] = vertexIndex + 2;
            
            uv[vertexIndex + 0] = new Vector2( U1, maxUValue );
            uv[vertexIndex + 1] = new Vector2( U2, maxUValue );
            uv[vertexIndex + 2] = new Vector2( U1, 0 );
            
            vertexIndex += 3;
            
            vertices[vertexIndex + 0] = point2.position + pw2 + flameOffset;
            vertices[vertexIndex + 1] = point2.position + flameOffset;
            vertices[vertexIndex + 2] = point1.position + flameOffset;
            
            triangles[vertexIndex + 0] = vertexIndex + 0;
            triangles[vertexIndex + 1] = vertexIndex + 1;
            triangles[vertexIndex + 2] = vertexIndex + 2;
            
            uv[vertexIndex + 0] = new Vector2( U2, maxUValue );
            uv[vertexIndex + 1] = new Vector2( U2, 0 );
            uv[vertexIndex + 2] = new Vector2( U1, 0 );
            
            vertexIndex += 3;
            
            point1 = point2;
	
			U1 = U2;
		}
		
		// The waypoints are world positions; the mesh is drawn in this object's space.
		for ( int v = 0 ; v < vertexIndex ; ++ v )
			vertices[ v ] = transform.InverseTransformPoint( vertices[ v ] );
		mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
		
		mesh.RecalculateNormals();
	}
	
	/// <summary>
	/// Rebuilds the mesh in the editor too, so the flame is visible outside play mode.
	/// </summary>
	void OnDrawGizmos()
	{
		lastUTime = Time.time;
		generateMesh();
	}
	
	
	// Update is called once per frame
	
	void Update ()
	{	
		generateMesh();
	}
}
