/*
 * Switches between a low-score and a high-score presentation from controlValue. Zero shows
 * lowScoreObject; any other value shows fireworks, enables the audio on sounds and shows
 * hiScoreObject. Changes are applied by the controlValue setter and also by Update comparing
 * against the last seen value. The first frame therefore always applies the state once, and a
 * direct write to m_controlValue is picked up on the next frame.
 */
using UnityEngine;

public class soundFirworksControl : MonoBehaviour 
{
    [System.Serializable]
    public class goLevel
    {
        public int level;
        public GameObject[] objects;
    }

    public goLevel[] rectionObjects;
    int l_controlValue = -1;
    public int m_controlValue = 0;

    public AnimatedTextureUV[] fireworks = new AnimatedTextureUV[0];
    public GameObject[] sounds = new GameObject[0];
    public GameObject[] lowScoreObject = new GameObject[0];
    public GameObject[] hiScoreObject = new GameObject[0];

    
    public int controlValue
    {
        get{return m_controlValue;}
        set
        {
            // Setting the same value does nothing. A real change is applied here, and Update
            // applies it again next frame because l_controlValue still differs.
            if (m_controlValue != value)
            {
                m_controlValue = value;
                update();
            }
        }
    }

    void Start()
    {
        
    }


    void update()
    {
        bool shown = m_controlValue != 0;
  
        foreach (AnimatedTextureUV o in fireworks)
        {
            o.gameObject.SetActiveRecursively(shown);
            // Every firework gets index -1 on each change, whether shown or hidden.
            o.index = -1;
        }
        
        foreach(GameObject go in sounds)
        {
            go.audio.enabled = shown;
        }
        
        foreach (GameObject go in lowScoreObject)
        {
            go.SetActiveRecursively(!shown);

            if (!shown)
            {
                AnimatedTextureUV animTexUV = go.GetComponent<AnimatedTextureUV>();
                if (animTexUV) animTexUV.index = -1;
            }
        }
        
        foreach (GameObject go in hiScoreObject)
        {
            go.SetActiveRecursively(shown);
            if (shown)
            {
                AnimatedTextureUV animTexUV = go.GetComponent<AnimatedTextureUV>();

                if (animTexUV) animTexUV.index = -1;
            }
        }
    }

	void Update () 
    {
        if (l_controlValue != controlValue) update();
        l_controlValue = controlValue;
	}
}
