using UnityEngine;

/// <summary>
/// Script to make the camera follow a parallel path to the target, but stay behind it.
/// </summary>
public class BackFollowCamera : MonoBehaviour {
    public GameObject target;
    public GameObject cameraAxis;//马后轴

    public bool useBounds = false;

    private SmoothFollower follower;
    private SmoothFollower afollower;

    private SmoothFollower acfollower;

    public bool angleFollow;//是否是马本身的旋转控制摄像头
    public int m_cameraPlace = 0;
    public GameObject cameraObject;
    public GameObject[] cameraPos = new GameObject[1];
    public float smoothingPosTime = 0.5f;
    public float smoothPanTime = 10f;
    public Vector3 posOffset = Vector3.zero;
    public Vector3 angOffset = Vector3.zero;
    public int cameraPlace
    {
        set
        {
            this.m_cameraPlace = value;
        }
    }
    // Use this for initialization
    void Start () {

        // Start always resets the viewpoint index to 0, overriding any value set in the inspector.
        cameraPlace = 0;    //默认摄像机位置

        // Smoothing times are read only here, so changing them after Start has no effect on these
        // followers.
        follower = new SmoothFollower(smoothingPosTime);
        afollower = new SmoothFollower(smoothPanTime);
        acfollower = new SmoothFollower(smoothingPosTime);
    }
    /// <summary>
    /// Moves currentVec toward targetVec by at most maxStp units per second. With maxStp 10 and a 0.02 s
    /// frame, it moves at most 0.2 units.
    /// </summary>
    private Vector3 lerpVecByTime(Vector3 targetVec, Vector3 currentVec, float maxStp)
    {
        Vector3 tVec = targetVec - currentVec;
        maxStp = maxStp * Time.deltaTime;
        if(tVec.sqrMagnitude > maxStp * maxStp)
        {
            tVec = Vector3.ClampMagnitude(tVec, maxStp);
        }
        return currentVec + tVec;
    }
	// Update is called once per frame
	void LateUpdate () {
        if (target == null)
            return;

        //Move
        Vector3 targetPos = target.transform.position;

        if (useBounds)
        {
            Renderer r = target.GetComponentInChildren(typeof(Renderer)) as Renderer;
            Vector3 boundsCenter = r.bounds.center;
            // Falls back to the transform position when the bounds centre is NaN or 10000 or more
            // units away.
            if (!float.IsNaN(boundsCenter.x) && boundsCenter.magnitude < 10000)
                targetPos = boundsCenter;
        }

        // Runs in LateUpdate so the target has already moved this frame before the camera follows
        // it.
        transform.position = follower.Update(targetPos, Time.deltaTime);
        if (angleFollow)
        {
            // Faces opposite the target's forward, shifted by angOffset.
            transform.forward = afollower.Update(target.transform.forward * -1 + angOffset, Time.deltaTime);
        }
        else
        {
            if(cameraAxis != null)
                cameraAxis.transform.rotation = Quaternion.Euler(acfollower.Update(angOffset, Time.deltaTime));
        }
        // m_cameraPlace must be a valid index into cameraPos.
        cameraObject.transform.localPosition = lerpVecByTime(cameraPos[m_cameraPlace].transform.localPosition, cameraObject.transform.localPosition, 10f);
    }
}
