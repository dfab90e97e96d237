/*
 * Shows groups of objects by threshold: each group is active when controlValue is at least its
 * level. Update clamps controlValue to 0..100 and reapplies the groups only when it changed.
 * Because l_controlValue starts at -1, the first frame always applies them.
 */
using UnityEngine;

public class reactionManager : MonoBehaviour 
{
    [System.Serializable]
    public class goLevel
    {
        public int level;
        public GameObject[] objects;
    }

    public goLevel[] rectionObjects;
    int l_controlValue = -1;
    public int controlValue = 0;


    /// <summary>
    /// Unity calls only the capitalized Update, so this method runs only from there.
    /// </summary>
    void update()
    {
        foreach (goLevel o in rectionObjects)
        {
            bool active = controlValue >= o.level;

            foreach(GameObject go in o.objects)
            {
                go.SetActiveRecursively(active);
                if (active)
                {
                    AnimatedTextureUV animTexUV = go.GetComponent<AnimatedTextureUV>();
                    if (animTexUV) animTexUV.index = -1;
                }
            }
        }
    }



	void Update () 
    {
        controlValue = Mathf.Clamp(controlValue, 0, 100);
        if (l_controlValue != controlValue) update();
        l_controlValue = controlValue;
	}
}
