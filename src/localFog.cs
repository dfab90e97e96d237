/*
 * Overrides the global fog while its level is loaded. Start saves the RenderSettings fog values
 * and applies its own; ToDestroy, sent by levelDAManager before unloading, restores them.
 */
using UnityEngine;

public class localFog : MonoBehaviour {
    public float fogDensity = 0.01f;
    public bool fog = true;
    float lastFogDensity;
    bool lastFog = true;

    private UIImageCheckBox headLight; // reference to the headlight toggle button

	// Use this for initialization
	void Start () {
        driveAcademyInterface academyInterface = FindObjectOfType(typeof(driveAcademyInterface)) as driveAcademyInterface;
        if ( academyInterface != null){
            headLight = utiles.findChildByName<UIImageCheckBox>(academyInterface.transform, "Head Light");
        }

        lastFogDensity = RenderSettings.fogDensity;
        lastFog = RenderSettings.fog;
        RenderSettings.fogDensity = fogDensity;
        RenderSettings.fog = fog;
	}
	
	// Update is called once per frame
	void Update () {
        if(headLight == null) return;

        if(headLight.checkedValue){
            // With the head-light box checked, density eases toward 75% of fogDensity at 0.01 per
            // second; when unchecked it eases back to fogDensity.
            RenderSettings.fogDensity = Mathf.MoveTowards(RenderSettings.fogDensity, fogDensity * 0.75f, (0.01f * Time.deltaTime));
        }else{
            RenderSettings.fogDensity = Mathf.MoveTowards(RenderSettings.fogDensity, fogDensity, (0.01f * Time.deltaTime));
        }
	}

    void ToDestroy(){
        RenderSettings.fogDensity = lastFogDensity;
        RenderSettings.fog = lastFog;
        enabled = false;
    }
}
