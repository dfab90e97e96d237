/*
 * Provides a panel of toggles that switch parts of a racing scene off and on so their cost can be
 * compared: terrain and its detail settings, AI cars, water, road, side walls, shaders, renderers,
 * cameras and GUI roots. None of the toggle methods are called within this class. Each toggle
 * reads its current state either from its target's active flag or from whether its remembered list
 * is non-empty, flips it, and rewrites its UILabel to name the next action. Start resolves scene
 * objects by name and sets the labels' starting text; Update brings hidden GUI back after about 10
 * seconds and the performance panel after about 5.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class RacingPerformanceChecker : MonoBehaviour
{
    /// <summary>
    /// Scene references found once in Start; each is null when no active object with that name or
    /// path existed at that moment.
    /// </summary>
    GameObject terrain;
    /// <summary>
    /// Lists like this one hold what a toggle switched off; GameObject.Find cannot see inactive
    /// objects, so these lists are the only way back to them, and a non-empty list means the toggle
    /// is in its off state.
    /// </summary>
    List<GameObject> deactivatedCars;
    GameObject teamChannel;
    List<Material> convertedMaterials;
    /// <summary>
    /// Maps each converted material to the shader it had before, so ConvertMaterials can undo the
    /// swap.
    /// </summary>
    Dictionary<Material, Shader> originalShaders;
    List<GameObject> sideObjects;
    List<GameObject> roadObjects;
    List<Renderer> allHidenObjects;
    GameObject waterObject;
    GameObject miniMap;
    List<GameObject> guiObjects;
    List<Camera> guiFixedCameras;
    /// <summary>
    /// Seconds since the GUI roots were hidden; reset to 0 when they are shown again.
    /// </summary>
    float guiHiddenElapsed;
    GameObject racingHud;
    GameObject scoringGui;
    GameObject inputGui;
    GameObject performanceGui;
    /// <summary>
    /// Seconds the performance panel has been inactive; reset to 0 when it is reactivated.
    /// </summary>
    float performanceHiddenElapsed;
    
    
    /// <summary>
    /// Each label shows the action its toggle will take next, so its text is rewritten on every
    /// flip.
    /// </summary>
    public UILabel terrainLabel;
    public UILabel carsLabel;
    public UILabel teamChannelLabel;
    public UILabel materialsLabel;
    public UILabel sideLable;
    public UILabel roadLabel;
    public UILabel objectsLabel;
    public UILabel waterLabel;
    public UILabel miniMapLabel;
    public UILabel guiLabel;
    public UILabel guiFixLabel;
    public UILabel mapDistanceLabel;
    public UILabel pixelErrorLabel;
    public UILabel textureScaleLabel;
    public UILabel racingHudLabel;
    public UILabel scoreLabel;
    public UILabel inputLabel;
    public UILabel performanceLabel;
 
    void Start()
    {
        terrain = GameObject.Find("Terrain");
        deactivatedCars = new List<GameObject>();
        teamChannel = GameObject.Find("teamChannel");
        convertedMaterials = new List<Material>();
        originalShaders = new Dictionary<Material, Shader>();
        sideObjects = new List<GameObject>();
        roadObjects = new List<GameObject>();
        allHidenObjects = new List<Renderer>();
        waterObject = GameObject.Find("Daylight Water");
        miniMap = GameObject.Find("miniMap");
        guiObjects = new List<GameObject>();
        guiFixedCameras = new List<Camera>();
        racingHud = GameObject.Find("racingSystem");
        scoringGui = GameObject.Find("Scorring");
        inputGui = GameObject.Find("JSInGameMenu");
        // The performance panel is looked up by path; Update reads its active flag every frame, so
        // this object must exist when Start runs.
        performanceGui = GameObject.Find("performanceChecker/UI Root (2D)");

        GameObject main = GameObject.Find("MAIN");

        terrainLabel.text = "Hide Terrain";
        carsLabel.text = "DeActivate Cars";
        teamChannelLabel.text = "DeActivate Team Channel";
        materialsLabel.text = "Convert Materials To Mobile";
        sideLable.text = "Hide Sides";
        roadLabel.text = "Hide Road";
        objectsLabel.text = "Hide All Objects";
        waterLabel.text = "Hide Water";
        miniMapLabel.text = "DeActivate MiniMap";
        guiLabel.text = "Hide GUI";
        guiFixLabel.text = "Fix NGUI cameras";
        mapDistanceLabel.text = "Map Distance";
        pixelErrorLabel.text = "pixel Error";
        textureScaleLabel.text = "TextureScale";
        racingHudLabel.text = "Hide Racing Hud";
        scoreLabel.text = "Hide Scoring Menu";
        inputLabel.text = "Hide Input Menu";
        performanceLabel.text = "Hide Performance Menu";

    }
    void Update()
    {
        // Hidden GUI comes back after more than 10 seconds of summed frame time, then the list is
        // cleared so the timer stops counting.
        if (guiObjects.Count > 0)
        {
            guiHiddenElapsed += Time.deltaTime;

            if (guiHiddenElapsed > 10)
            {
                guiHiddenElapsed = 0;

                foreach (GameObject g in guiObjects)
                {
                    g.SetActiveRecursively(true);
                }
                guiObjects.Clear();
            }
        }

        // However the performance panel became inactive, it is reactivated after more than 5
        // seconds.
        if (!performanceGui.active)
        {
            performanceHiddenElapsed += Time.deltaTime;

            if (performanceHiddenElapsed > 5)
            {
                performanceHiddenElapsed = 0;
                performanceGui.SetActiveRecursively(true);

            }

        }
    }
    /// <summary>
    /// Flips the terrain's active flag and label; nothing happens if no Terrain object was found in
    /// Start.
    /// </summary>
    void HideShowTerrain()
    {

        if (terrain != null)
        {
            bool state = !terrain.active;

            if (Manager.Instance != null && !Manager.Instance.Release)
            {
                Debug.Log("Terrain state is " + state);
            }

            terrain.SetActiveRecursively(state);
            if (state)
            {
                terrainLabel.text = "Hide Terrain";
            }
            else
            {
                terrainLabel.text = "Show Terrain";
            }
        }
    }
    /// <summary>
    /// The first call deactivates every active object carrying AI4EdyVehiclePhysics and remembers
    /// it; the next call reactivates exactly those and empties the list. FindObjectsOfType returns
    /// only active objects, so cars that were already inactive are left alone.
    /// </summary>
    void HideAICars()
    {

        if (deactivatedCars.Count > 0)
        {
            carsLabel.text = "DeActivate Cars";
            foreach (GameObject g in deactivatedCars)
            {
                g.SetActiveRecursively(true);
            }
            deactivatedCars.Clear();
        }
        else
        {
            carsLabel.text = "Activate Cars";
            AI4EdyVehiclePhysics[] cars = FindObjectsOfType(typeof(AI4EdyVehiclePhysics)) as AI4EdyVehiclePhysics[];
            foreach (AI4EdyVehiclePhysics car in cars)
            {
                car.gameObject.SetActiveRecursively(false);
                deactivatedCars.Add(car.gameObject);
            }
        }
    }
    /// <summary>
    /// Flips the team channel object's active flag and label, doing nothing when it was not found.
    /// </summary>
    void HideTeamChannel()
    {
        if (teamChannel != null)
        {
            bool state = !teamChannel.active;
            teamChannel.SetActiveRecursively(state);
            if (state)
            {
                teamChannelLabel.text = "DeActivate Team Channel";
            }
            else
            {
                teamChannelLabel.text = "Activate Team Channel";
            }
        }
    }
    void ConvertMaterials()
    {
        // Restoring gives every stored material back the shader it had before conversion.
        if (convertedMaterials.Count > 0)
        {
            materialsLabel.text = "Convert Materials To Mobile";
            foreach (Material m in convertedMaterials)
            {
                m.shader = originalShaders[m];
            }
            convertedMaterials.Clear();
            // Both collections are cleared together so the next call converts again.
            originalShaders.Clear();
        }
        else
        {
            materialsLabel.text = "Convert Materials To PC";
            // Renderer.materials hands back per-renderer material instances, so each renderer's
            // copies are changed and stored as separate keys. Any shader whose name contains
            // Diffuse, such as Bumped Diffuse, is swapped for Mobile/VertexLit.
            Renderer[] renderers = FindObjectsOfType(typeof(Renderer)) as Renderer[];
            foreach (Renderer r in renderers)
            {
                foreach (Material m in r.materials)
                {
                    if (m.shader.name.Contains("Diffuse"))
                    {
                        originalShaders[m] = m.shader;
                        m.shader = Shader.Find("Mobile/VertexLit");
                        convertedMaterials.Add(m);
                    }
                }
            }
        }


    }
    /// <summary>
    /// Hides whichever of the two named side walls exist; if neither is found the list stays empty,
    /// so the next call takes the hiding branch again.
    /// </summary>
    void HideSides()
    {
        if (sideObjects.Count > 0)
        {
            sideLable.text = "Hide Sides";
            foreach (GameObject g in sideObjects)
            {
                g.SetActiveRecursively(true);
            }
            sideObjects.Clear();

        }
        else
        {
            sideLable.text = "Show Sides";
            GameObject side = GameObject.Find("SideWallLeftProc");
            if (side != null)
            {
                side.SetActiveRecursively(false);
                sideObjects.Add(side);
            }
            side = GameObject.Find("SideWallRight1Proc");
            if (side != null)
            {
                side.SetActiveRecursively(false);
                sideObjects.Add(side);
            }



        }

    }
    /// <summary>
    /// Same pattern as HideSides, for the objects named TerrainTrack1 and road.
    /// </summary>
    void HideRoad()
    {
        if (roadObjects.Count > 0)
        {
            roadLabel.text = "Hide Road";
            foreach (GameObject g in roadObjects)
            {
                g.SetActiveRecursively(true);
            }
            roadObjects.Clear();

        }
        else
        {
            roadLabel.text = "Show Road";
            GameObject road = GameObject.Find("TerrainTrack1");
            if (road != null)
            {
                road.SetActiveRecursively(false);
                roadObjects.Add(road);
            }

            road = GameObject.Find("road");
            if (road != null)
            {
                road.SetActiveRecursively(false);
                roadObjects.Add(road);
            }



        }

    }
    /// <summary>
    /// Disables Renderer components rather than deactivating objects, so scripts and physics keep
    /// running while nothing draws; the restore branch enables every stored renderer.
    /// </summary>
    void HideAllObjects()
    {
        if (allHidenObjects.Count > 0)
        {
            objectsLabel.text = "Hide All Objects";
            foreach (Renderer r in allHidenObjects)
            {
                r.enabled = true;
            }
            allHidenObjects.Clear();
        }
        else
        {
            objectsLabel.text = "Show All Objects";
            Renderer[] renderers = FindObjectsOfType(typeof(Renderer)) as Renderer[];
            foreach (Renderer r in renderers)
            {
                r.enabled = false;
                allHidenObjects.Add(r);
            }
        }
    }
    /// <summary>
    /// Flips the water object's active flag and label, doing nothing when it was not found.
    /// </summary>
    void HideShowWater()
    {
        if (waterObject != null)
        {
            bool state = !waterObject.active;
            waterObject.SetActiveRecursively(state);
            if (state)
            {
                waterLabel.text = "Hide Water";
            }
            else
            {
                waterLabel.text = "Show Water";
            }
        }
    }
    /// <summary>
    /// Flips the minimap's active flag and label, doing nothing when it was not found.
    /// </summary>
    void HideShowMiniMap()
    {
        if (miniMap != null)
        {
            bool state = !miniMap.active;
            miniMap.SetActiveRecursively(state);
            if (state)
            {
                miniMapLabel.text = "DeActivate MiniMap";
            }
            else
            {
                miniMapLabel.text = "Activate MiniMap";
            }
        }
    }
    /// <summary>
    /// Deactivates whichever of the four GUI roots are currently active and queues them for Update
    /// to restore; since inactive objects are not found, calling again while they are hidden adds
    /// nothing. The performance panel is among them, so its own 5-second timer brings it back
    /// before the rest.
    /// </summary>
    void HideAllGUI()
    {
        GameObject gui = GameObject.Find("racingSystem");
        if (gui != null)
        {
            guiObjects.Add(gui);
            gui.SetActiveRecursively(false);
        }
        gui = GameObject.Find("Scorring");
        if (gui != null)
        {
            guiObjects.Add(gui);
            gui.SetActiveRecursively(false);
        }
        gui = GameObject.Find("JSInGameMenu");
        if (gui != null)
        {
            guiObjects.Add(gui);
            gui.SetActiveRecursively(false);
        }
        gui = GameObject.Find("performanceChecker/UI Root (2D)");
        if (gui != null)
        {
            guiObjects.Add(gui);
            gui.SetActiveRecursively(false);
        }

    }
    /// <summary>
    /// Sets every camera except one named MainCamera to clear nothing; the undo branch sets those
    /// cameras to clear depth only, whatever flags they had before.
    /// </summary>
    void FixNGUI()
    {
        if (guiFixedCameras.Count > 0)
        {
            guiFixLabel.text = "Fix NGUI cameras";
            foreach (Camera c in guiFixedCameras)
            {
                c.clearFlags = CameraClearFlags.Depth;
            }
            guiFixedCameras.Clear();
        }
        else
        {
            guiFixLabel.text = "Un Fix NGUI cameras";
            Camera[] cameras = FindObjectsOfType(typeof(Camera)) as Camera[];
            foreach (Camera r in cameras)
            {
                if (r.gameObject.name != "MainCamera")
                {
                    r.clearFlags = CameraClearFlags.Nothing;
                    guiFixedCameras.Add(r);
                }
            }
        }
    }
    /// <summary>
    /// Toggles basemapDistance: exactly 0 becomes 2000, and any other value, such as 1000, becomes
    /// 0.
    /// </summary>
    void ChangeTerrainDetails()
    {
        if (terrain != null)
        {

            Terrain t = terrain.GetComponent<Terrain>();

            if (t.basemapDistance == 0)
            {
                mapDistanceLabel.text = "Map Distance is 2000";
                t.basemapDistance = 2000;
            }
            else
            {
                mapDistanceLabel.text = "Map Distance is 0";
                t.basemapDistance = 0;
            }
        }

    }
    /// <summary>
    /// Exactly 1 becomes 200; any other value, whatever the terrain started with, becomes 1.
    /// </summary>
    void ChangePixelsError()
    {
        if (terrain != null)
        {

            Terrain t = terrain.GetComponent<Terrain>();

            if (t.heightmapPixelError == 1)
            {
                t.heightmapPixelError = 200;
                pixelErrorLabel.text = "pixel Error is 200";
            }
            else
            {
                t.heightmapPixelError = 1f;
                pixelErrorLabel.text = "pixel Error is 1";
            }
        }
    }
    /// <summary>
    /// Cycles the scale 1, 50, 100, 150 and back to 1, deciding from the x scale of the first
    /// material and applying the result to all of them. A current x of 50 is below 51, so every
    /// material gets 100; 150 falls through to the reset to 1.
    /// </summary>
    void changeTexturesScale()
    {
        if (terrain != null)
        {

            if (terrain.renderer.material.mainTextureScale.x < 2)
            {
                textureScaleLabel.text = "Texture Scale is 50";
                foreach (Material m in terrain.renderer.materials)
                {
                    m.mainTextureScale = new Vector2(50, 50);
                }
            }
            else if (terrain.renderer.material.mainTextureScale.x < 51)
            {
                textureScaleLabel.text = "Texture Scale is 100";
                foreach (Material m in terrain.renderer.materials)
                {

                    m.mainTextureScale = new Vector2(100, 100);
                }
            }
            else if (terrain.renderer.material.mainTextureScale.x < 101)
            {
                textureScaleLabel.text = "Texture Scale is 150";
                foreach (Material m in terrain.renderer.materials)
                {
                    m.mainTextureScale = new Vector2(150, 150);
                }
            }
            else
            {
                textureScaleLabel.text = "Texture Scale is 1";
                foreach (Material m in terrain.renderer.materials)
                {
                    m.mainTextureScale = new Vector2(1, 1);
                }
            }
        }
    }
    /// <summary>
    /// This and the next two methods flip the active flag of the object found in Start and update
    /// the label, doing nothing when it was not found.
    /// </summary>
    void hideShowRacingHud()
    {
        if (racingHud != null)
        {
            bool state = !racingHud.active;
            racingHud.SetActiveRecursively(state);
            if (state)
            {
                racingHudLabel.text = "Hide Racing Hud";
            }
            else
            {
                racingHudLabel.text = "Show Racing Hud";
            }
        }

    }
    void hideShowScoringGui()
    {
        if (scoringGui != null)
        {
            bool state = !scoringGui.active;
            scoringGui.SetActiveRecursively(state);
            if (state)
            {
                scoreLabel.text = "Hide Scoring Menu";
            }
            else
            {
                scoreLabel.text = "Show Scoring Menu";
            }
        }
    }
    void hideShowInputGui()
    {
        if (inputGui != null)
        {
            bool state = !inputGui.active;
            inputGui.SetActiveRecursively(state);
            if (state)
            {
                inputLabel.text = "Hide Input Menu";
            }
            else
            {
                inputLabel.text = "Show Input Menu";
            }
        }
    }
    /// <summary>
    /// Only hides the panel; Update reactivates it after more than 5 seconds.
    /// </summary>
    void hideShowPerformanceGui()
    {
        if (performanceGui != null)
        {
            performanceGui.SetActiveRecursively(false);
        }
    }
}
