/*
 * Builds a flat ribbon mesh that follows this object's children in order as waypoints, rebuilding
 * it in the editor as well as in play. Start adds a mesh filter and a renderer with a four-color
 * 2x2 texture when no filter exists, and Update calls generateMesh every frame. generateMesh uses
 * the first length percent of the children and skips work when path length, width, uvScale and
 * doubleSided all match the last build. Otherwise it emits two triangles per segment, mitred at
 * the joints, and refreshes any MeshCollider.
 */
using UnityEngine;


[ExecuteInEditMode]
public class wayPointsPathMesh : MonoBehaviour 
{
    public float width = 1;
    public int length = 100;
    public Vector2 uvScale = Vector2.one;
    public Color color1 = Color.blue;
    public Color color2 = Color.red;
    public Color color3 = Color.black;
    public Color color4 = Color.white;
    Vector2 lastuvScale = Vector2.one;
    public bool doubleSided = false;

	
	void Start () 
    {
        // Components are added only when no MeshFilter is present, so an existing filter and
        // renderer are left as they are.
        if (GetComponent<MeshFilter>() == null)
        {
            Mesh mesh = new Mesh();
            mesh.name = "testMesh";
            mesh.Clear();

            MeshFilter mf = (MeshFilter)this.gameObject.AddComponent(typeof(MeshFilter));
            mf.mesh = mesh;

            MeshRenderer mr = (MeshRenderer)this.gameObject.AddComponent(typeof(MeshRenderer));


            Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            tex.SetPixel(0, 0, color1);
            tex.SetPixel(1, 0, color2);
            tex.SetPixel(0, 1, color3);
            tex.SetPixel(1, 1, color4);
            tex.Apply();

            mr.renderer.material.mainTexture = tex;
            mr.renderer.material.shader = Shader.Find("Transparent/Diffuse");
        }
	}


    float lastPathLength = 0;
    float lastPathWidth = 0;
    bool lastDoubleSided = false;
  
    float getPathLength(int nodesCount)
    {
        // Sums straight distances between consecutive children up to nodesCount; with fewer than 2
        // nodes the loop does not run and the result is 0.
        if (transform.childCount < 2) return 0;

        float pathLength = 0;
        Transform prev = transform.GetChild(0);

        for (int i = 1; i < nodesCount; i++)
        {
            Transform curr = transform.GetChild(i);
            pathLength += Vector3.Distance(prev.position, curr.position);
            prev = curr;
        }
        return pathLength;
    }



    void generateMesh()
    {
        if (transform.childCount < 2) return;

        length = Mathf.Clamp(length, 0, 100);
        // length is a percentage of the children: 7 children at 50 gives 350 / 100 = 3 nodes, so 2
        // segments, with integer division rounding down.
        int nodesCount = length * transform.childCount / 100;
        float pathLength = getPathLength(nodesCount);

        // Rebuilds only when at least one of these four values differs from the previous build.
        if (pathLength == lastPathLength && lastPathWidth == width && lastuvScale == uvScale && lastDoubleSided == doubleSided) return;
        lastPathLength = pathLength;
        lastPathWidth = width;
        lastuvScale = uvScale;
        lastDoubleSided = doubleSided;
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        // Clearing first lets the new arrays be assigned without old triangle indices pointing
        // past the new vertex count.
        mesh.Clear();
        // Sized for nodesCount segments at 6 vertices each, or 12 when double sided; the loop
        // fills nodesCount - 1 segments, and m counts the slots used.
        int vertCount = nodesCount * (doubleSided ? 12 : 6);
        Vector3[] vert = new Vector3[vertCount];
        // Each vertex has its own triangle slot (tri[m] = m), so no vertices are shared and
        // RecalculateNormals gives every triangle a flat normal.
        int[] tri = new int[vertCount];
        Vector2[] uv = new Vector2[vertCount];
        Color[] col = new Color[vertCount];

        Transform currTransform = transform.GetChild(0);

        int m = 0;
        float prevLength = 0;
        float prevvV = 0;
        float prevvVDouble = 0;

        // currTransform is child i-1 and nextTransform is child i.
        for (int i = 1; i < nodesCount; i++)
        {
            Transform nextTransform = transform.GetChild(i);

            // vector from previous to current point 
            Vector3 cForward = currTransform.position - nextTransform.position;
            //direction of this vector
            Quaternion cRot1 = Quaternion.LookRotation(cForward);
            //add 90 degree
            Quaternion cRot2 = cRot1 * Quaternion.AngleAxis(90, Vector3.up);

            // cRot3 is the side direction at the next node. When a following waypoint exists, it
            // is halfway between this segment's direction and the next segment's, so the two quads
            // meet on a shared mitred edge.
            Quaternion cRot3 = cRot2;
            if (i < transform.childCount - 1)
            {
                //direction from current to next waypoint
                Vector3 nPrevVector = nextTransform.position - transform.GetChild(i + 1).position;
                Quaternion nRot = Quaternion.LookRotation(nPrevVector);
                cRot3 = Quaternion.Lerp(cRot1, nRot, 0.5f) * Quaternion.AngleAxis(90, Vector3.up);
            }

            // cRot0 does the same at the current node, blending with the previous segment from the
            // second segment on.
            Quaternion cRot0 = cRot2;
            if (i > 1)
            {
                Vector3 pPrevVector = transform.GetChild(i - 2).position - currTransform.position;
                Quaternion nRot = Quaternion.LookRotation(pPrevVector);
                cRot0 = Quaternion.Lerp(cRot1, nRot, 0.5f) * Quaternion.AngleAxis(90, Vector3.up);
            }
            float cLength = cForward.magnitude;
            // v grows along the path by segment length times uvScale.x: segments of 2 and 3 with
            // uvScale.x 0.5 give v 0, 1, then 2.5.
            float cv = prevLength + cLength * uvScale.x;
            // add width in direction of our turning
            Vector3 vForward = (cRot0 * Vector3.forward * width);
            // width is applied on each side, so the strip is 2 * width across.
            Vector3 aForward = (cRot3 * Vector3.forward * width);

            float vV = cv;
            float aV = cv;

            // The first triangle takes the + edge at both nodes and the - edge at the current
            // node; the second closes the quad with the - edge at the next node.
            vert[m + 0] = currTransform.position + vForward;
            vert[m + 1] = nextTransform.position + aForward;
            vert[m + 2] = currTransform.position - vForward;

            tri[m] = m;
            tri[m + 1] = m + 1;
            tri[m + 2] = m + 2;
            
            uv[m] = new Vector2(0, prevvV);
            uv[m + 1] = new Vector2(0, vV);
            uv[m + 2] = new Vector2(uvScale.y, prevvVDouble);

            // Vertex colors tag the two triangles of a quad: red for the first, magenta for the
            // second.
            col[m] = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            col[m + 1] = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            col[m + 2] = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            m += 3;

            vert[m + 0] = nextTransform.position + aForward;
            vert[m + 1] = nextTransform.position - aForward;
            vert[m + 2] = currTransform.position - vForward;

            tri[m] = m;
            tri[m + 1] = m + 1;
            tri[m + 2] = m + 2;

            uv[m] = new Vector2(0, vV);
            uv[m + 1] = new Vector2(uvScale.y, aV);
            uv[m + 2] = new Vector2(uvScale.y, prevvVDouble);

            col[m] = new Color(1.0f, 0.0f, 1.0f, 1.0f);
            col[m + 1] = new Color(1.0f, 0.0f, 1.0f, 1.0f);
            col[m + 2] = new Color(1.0f, 0.0f, 1.0f, 1.0f);
            m += 3;

            // The back copy repeats the same vertices with reversed winding, so it faces the other
            // way and its recalculated normals point opposite.
            if (doubleSided)
            {
                vert[m + 0] = currTransform.position + vForward;
                vert[m + 1] = nextTransform.position + aForward;
                vert[m + 2] = currTransform.position - vForward;

                tri[m] = m + 2;
                tri[m + 1] = m + 1;
                tri[m + 2] = m;

                uv[m] = new Vector2(0, prevvV);
                uv[m + 1] = new Vector2(0, vV);
                uv[m + 2] = new Vector2(uvScale.y, prevvVDouble);

                col[m] = new Color(1.0f, 0.0f, 0.0f, 1.0f);
                col[m + 1] = new Color(1.0f, 0.0f, 0.0f, 1.0f);
                col[m + 2] = new Color(1.0f, 0.0f, 0.0f, 1.0f);

                m += 3;

                vert[m + 0] = nextTransform.position + aForward;
                vert[m + 1] = nextTransform.position - aForward;
                vert[m + 2] = currTransform.position - vForward;

                tri[m] = m + 2;
                tri[m + 1] = m + 1;
                tri[m + 2] = m;

                uv[m] = new Vector2(0, vV);
                uv[m + 1] = new Vector2(uvScale.y, aV);
                uv[m + 2] = new Vector2(uvScale.y, prevvVDouble);

                col[m] = new Color(1.0f, 0.0f, 1.0f, 1.0f);
                col[m + 1] = new Color(1.0f, 0.0f, 1.0f, 1.0f);
                col[m + 2] = new Color(1.0f, 0.0f, 1.0f, 1.0f);

                m += 3;
            }
            

            currTransform = nextTransform;            
            prevLength = cv;
            prevvV = vV;
            prevvVDouble = aV;
        }


        // The waypoints are world positions; the mesh is drawn in this object's space.
        for (int v = 0; v < m; v++)
            vert[v] = transform.InverseTransformPoint(vert[v]);
        mesh.vertices = vert;
        mesh.uv = uv;
        mesh.triangles = tri;
        mesh.colors = col;
        mesh.RecalculateNormals();


        MeshCollider meshCollider = GetComponent<MeshCollider>();

        if (meshCollider)
        {
            // Clearing sharedMesh before reassigning the same mesh makes the collider pick up the
            // new geometry.
            meshCollider.sharedMesh = null;
            meshCollider.sharedMesh = mesh;
        }
    }


    void Update()
    {
        // Runs every frame, and also in the editor because of ExecuteInEditMode; generateMesh
        // returns early when none of the values it compares have changed.
        generateMesh();
    }

}
