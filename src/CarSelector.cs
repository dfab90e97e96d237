/*
 * Loads car body prefabs from asset bundles in StreamingAssets, shows the player's saved choice at
 * this object's position, and switches to the next body on each click. The coroutine started in
 * Start first reads a name list from an index bundle, then loads one bundle per name into
 * body_models, whose indices match body_models_names. The chosen name is kept in
 * current_body_model and saved through PlayerPrefsWrapper, and both lookup helpers compare against
 * that field. Every loaded WWW is kept in loaded so OnDestroy can unload the bundles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class CarSelector : MonoBehaviour {
    public GameObject[] body_models;
    public string[] body_models_names;
    string current_body_model;
    public GameObject car;
    public UILabel loadingLabel;
    private string extension;
    /// <summary>
    /// Each completed download is kept here so OnDestroy can unload its bundle; Unload(true) also
    /// destroys the assets loaded from it.
    /// </summary>
    List<WWW> loaded;
    // Use this for initialization
    void Start () {
        loaded = new List<WWW>();
        StartCoroutine(loadCars());
        
    }
    IEnumerator loadCars()
    {
        loadingLabel.text = "start Loading Cars";
        extension = "assetBundle";
        extension = "assetBundle_android";
        string streamingAssetsPath = Application.streamingAssetsPath + "/";
        if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.IPhonePlayer && !streamingAssetsPath.Contains("://"))
        {
            streamingAssetsPath = "file://" + streamingAssetsPath;
        }
        loadingLabel.text = "befor get files of cars " + streamingAssetsPath;
        // The index bundle sits under cars/, while each body bundle in the loop below is loaded
        // straight from the streaming assets root.
        WWW www = new WWW(streamingAssetsPath + "cars/allCars." + extension);

        {
            yield return www;
            GameObject allCars = (GameObject)www.assetBundle.mainAsset;
            if (allCars == null)
            {
                loadingLabel.text = "all cars is null";
                yield break;
            }
            // The index bundle's main asset must carry a CarBodyModels component; its cars array
            // gives the bundle names and the order in which clicks cycle through them.
            body_models_names = allCars.GetComponent<CarBodyModels>().cars;
            loaded.Add(www);
        }

        loadingLabel.text = "after get files of cars";
        
       if(body_models_names.Length == 0)
        {
            loadingLabel.text = "no cars found";

            yield break;

        }

        loadingLabel.text = body_models_names.Length + " files found";
        // body_models[i] holds the prefab for body_models_names[i]; both lookup helpers rely on
        // that pairing.
        body_models = new GameObject[body_models_names.Length];

        float startTime = Time.realtimeSinceStartup;
        for (int i = 0; i < body_models_names.Length; i++)
        {
            string file = streamingAssetsPath + body_models_names[i] +"." + extension;
        
    loadingLabel.text  = "loading " + file;
            
            www = new WWW(file);
            {
                yield return www;
                body_models[i] = (GameObject)www.assetBundle.mainAsset;
                loaded.Add(www);
            }
      
        }

        // An empty stored value means no choice has been made yet, so the first name is saved and
        // used.
        current_body_model = PlayerPrefsWrapper.GetString("car_body_model");
        if (current_body_model == string.Empty)
        {
            PlayerPrefsWrapper.SetString("car_body_model", body_models_names[0]);

            current_body_model = body_models_names[0];
        }

        if (Manager.Instance != null && !Manager.Instance.Release)
        {
            Debug.Log("setting car body model " + current_body_model);
        }
        // Removes the car currently referenced, if any, before the chosen body is spawned in its
        // place.
        Destroy(car);
        GameObject model = getBodyModel(current_body_model);
        // A stored name that matches no loaded body gives null, so the first body is used instead;
        // the field is set before the lookup because getBodyModel compares against
        // current_body_model.
        if (model != null)
        {
            car = (GameObject)Instantiate(model,
                                         transform.position,
                                         transform.rotation);
        }
        else
        {
            loadingLabel.text = "stored Car is null";
            current_body_model = body_models_names[0];
            model = getBodyModel(current_body_model);
            car = (GameObject)Instantiate(model,
                                         transform.position,
                                         transform.rotation);
        }
        // Every script on the spawned copy is disabled so none of its per-frame logic runs here,
        // and a ForwardOnMouseDown is added with this selector's GameObject as its only target.
        MonoBehaviour[] comps = car.GetComponents<MonoBehaviour>();
        foreach (MonoBehaviour m in comps)
        {
            m.enabled = false;
        }
        ForwardOnMouseDown f = car.AddComponent<ForwardOnMouseDown>();
        f.to = new GameObject[1];
        f.to[0] = gameObject;
        loadingLabel.text = "loading done";
    }

    /// <summary>
    /// Moves to the next name, wrapping to the first after the last, replaces the displayed car and
    /// saves the new choice.
    /// </summary>
    void OnMouseDown()
    {
        current_body_model = getBodyModelNextTo(current_body_model);
        Destroy(car);
        GameObject model = getBodyModel(current_body_model);
        car = (GameObject)Instantiate(model,
                                     transform.position,
                                     transform.rotation);
        PlayerPrefsWrapper.SetString("car_body_model", current_body_model);
       
        MonoBehaviour[] comps = car.GetComponents<MonoBehaviour>();
        foreach (MonoBehaviour m in comps)
        {
            m.enabled = false;
        }
       ForwardOnMouseDown f = car.AddComponent<ForwardOnMouseDown>();
       f.to = new GameObject[1];
       f.to[0] = gameObject;
    }
    // Update is called once per frame
    void Update () {
	
	}
    /// <summary>
    /// The name argument is not read: the loop compares against current_body_model and returns null
    /// when no entry matches.
    /// </summary>
    GameObject getBodyModel(string name)
    {
        for (int i = 0; i < body_models_names.Length; i++)
        {
            if (body_models_names[i] == current_body_model)
            {
                return body_models[i];
            }
        }

        return null;
    }


    /// <summary>
    /// Returns the name after current_body_model; the last name and an unmatched name both leave
    /// index at 0. With three names, a match at index 2 gives body_models_names[0] and a match at
    /// index 0 gives body_models_names[1].
    /// </summary>
    string getBodyModelNextTo(string name)
    {
        int index = 0;
        for (int i = 0; i < body_models_names.Length; i++)
        {
            if (body_models_names[i] == current_body_model)
            {
                if (i < body_models_names.Length - 1)
                {
                    index = i + 1;
                }
                break;
            }
        }
        return body_models_names[index];
    }
    /// <summary>
    /// Runs the same body switch as a direct click on this object.
    /// </summary>
    void OnGameObjectMouseDown()
    {
        OnMouseDown();
    }
    void OnDestroy()
    {
        if (Manager.Instance != null && !Manager.Instance.Release)
        {
            Debug.Log("OnDestroy is called ... loaded objects count is " + loaded.Count);
        }
        foreach (WWW o in loaded)
        {
            o.assetBundle.Unload(true);
        }
    }

}
