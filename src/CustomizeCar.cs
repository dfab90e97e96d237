/*
 * Applies a car's items, such as exhaust, paint, tyres, lights, engine and physics tuning, from a
 * per-model CarItemsData. That data is loaded lazily from Resources as owner plus "_items" and
 * cloned with Instantiate, so changes go to the copy rather than the loaded asset. owner falls
 * back to the saved car_body_model, then to the first car in carsList. On a network the owning
 * peer runs DoCustomize, packs its saved choices with Dump and sends them buffered to the other
 * peers, whose receiveCustomizeCar applies them through SetCustomize.
 */
using UnityEngine;

public class CustomizeCar : MonoBehaviour
{
    public bool isAI = false;
    CarItemsData data;
    /// <summary>
    /// -1 means no fixed upgrade level. DoCustomize uses this for AI cars and sets it to 0 when it
    /// falls back to the first free physics item.
    /// </summary>
    public int upgrade = -1;
    /// <summary>
    /// Car model name; it picks which items asset is loaded and prefixes the keys Dump reads.
    /// </summary>
    public string owner = string.Empty;
    public CarItemsData Data
    {
        get
        {
            if (data == null)
            {
                CarItemsData temp = (CarItemsData)Resources.Load(owner + "_items", typeof(CarItemsData));
                data = (CarItemsData)Object.Instantiate(temp);
                data.owner = owner;
            }
            if(data == null)
            {
                Debug.LogError("no items for " + owner);
                return null;
            }
            return data;
        }
    }

    void OnNetworkInstantiate(NetworkMessageInfo info)
    {

        // Only the peer that owns the car picks its items, and sending them buffered lets peers
        // who join later apply the same choices.
        if (networkView.isMine)
        {
            DoCustomize();
            string temp = Dump();
            networkView.RPC("receiveCustomizeCar", RPCMode.OthersBuffered, owner, temp);
        }
    }
    [RPC]
    void receiveCustomizeCar(string owner, string dataString)
    {
        // owner is set first so that the asset loaded next belongs to the sender's model.
        this.owner = owner;
        if (data == null)
        {
            CarItemsData temp = (CarItemsData)Resources.Load(owner + "_items", typeof(CarItemsData));
            data = (CarItemsData)Object.Instantiate(temp);
            data.owner = owner;
        }
        SetCustomize(dataString);
    }

    void Awake()
    {
    }

    /// <summary>
    /// Looks up an item by numeric id and tags it with owner; returns null when no data is
    /// available.
    /// </summary>
    Item getItem(string category, int id)
    {
        if (data == null)
        {
            CarItemsData temp = (CarItemsData)Resources.Load(owner + "_items", typeof(CarItemsData));
            data = (CarItemsData)Object.Instantiate(temp);
            data.owner = owner;
        }
        if (data == null)
        {
            return null;
        }
        else
        {
            Item temp = data.GetItem(category, id);
            if (temp != null) temp.owner = owner;
            return temp;
        }
    }

    /// <summary>
    /// Returns the category's selected item, or the first free one when nothing is selected.
    /// </summary>
    public Item GetItem(string category)
    {
        if (data == null)
        {
            CarItemsData temp = (CarItemsData)Resources.Load(owner + "_items", typeof(CarItemsData));
            data = (CarItemsData)Object.Instantiate(temp);
            data.owner = owner;
        }
        Item item = data.GetSelectedItem(category);
        if (item == null)
        {
            item = data.getFirstFreeItem(category);
        }
        return item;
    }

    void Start()
    {

    }

    /// <summary>
    /// Player cars get their selected item matching val and fall back to a random match; AI cars
    /// always take a random match. Only player cars mark the item as selected.
    /// </summary>
    public void SetItemWhichContains(string category, string val)
    {
        if (owner == string.Empty)
        {
            owner = PlayerPrefsWrapper.GetString("car_body_model", string.Empty);
        }
        if (owner == string.Empty)
        {
            CarListData models = Resources.Load("carsList", typeof(CarListData)) as CarListData;
            owner = models.cars[0].model;
        }
        if (data == null)
        {
            CarItemsData temp = (CarItemsData)Resources.Load(owner + "_items", typeof(CarItemsData));
            data = (CarItemsData)Object.Instantiate(temp);
            data.owner = owner;
        }
        Item item = null;
        if (!isAI)
        {
            item = data.GetSelectedItemWhichContains(category, val);
        }
        if (isAI || item == null)
        {
            item = data.GetRandomItemWhichContains(category, val);
        }
        if (item != null)
        {
            if (!isAI) item.Select();
            item.Change(gameObject);
        }


    }
    /// <summary>
    /// Goes through the categories in a fixed order and applies one item for each. A player car
    /// uses its selected item, falls back to the first free one and marks it selected. An AI car
    /// takes the first free item, except that physics, tyreMesh and engineMesh use the item with id
    /// upgrade when upgrade is not -1. The closing OnCustomizeFinished message is received by this
    /// class itself, so SendMessage always finds a receiver.
    /// </summary>
    public void DoCustomize()
    {
        if (owner == string.Empty)
        {
            owner = PlayerPrefsWrapper.GetString("car_body_model", string.Empty);
        }
        if (owner == string.Empty)
        {
            CarListData models = Resources.Load("carsList", typeof(CarListData)) as CarListData;
            owner = models.cars[0].model;
        }
        if (data == null)
        {
            CarItemsData temp = (CarItemsData)Resources.Load(owner + "_items", typeof(CarItemsData));
            data = (CarItemsData)Object.Instantiate(temp);
            data.owner = owner;
        }

        string[] allcategory = data.GetAllCategories();
        Item item = null;
        if (!isAI)
        {
            item = data.GetSelectedItem("exhaust");
        }
        if (isAI || item == null)
        {
            item = data.getFirstFreeItem("exhaust");
        }
        if (item != null)
        {
            if (!isAI) item.Select();
            item.Change(gameObject);
        }

        item = null;
        if (!isAI)
        {
            item = data.GetSelectedItem("bodyTexture");
        }
        if (isAI || item == null)
        {
            item = data.getFirstFreeItem("bodyTexture");
        }
        if (item != null)
        {
            if (!isAI) item.Select();
            item.Change(gameObject);
        }

        item = null;
        if (!isAI)
        {
            item = data.GetSelectedItem("racer");
        }
        if (isAI || item == null)
        {
            item = data.getFirstFreeItem("racer");
        }
        if (item != null)
        {
            if (!isAI) item.Select();
            item.Change(gameObject);
        }

        item = null;
        if (!isAI)
        {
            item = data.GetSelectedItem("physics");
        }
        // For an AI car with upgrade -1, item is still null here, so it takes the first free item
        // and upgrade becomes 0; tyreMesh and engineMesh below then use id 0.
        if (isAI && upgrade != -1) item = getItem("physics", upgrade);
        else if (item == null)
        {
            item = data.getFirstFreeItem("physics");
            upgrade = 0;
        }
        if (item != null)
        {
            if (!isAI) item.Select();
            // The physics item is not applied with Change. Its first three values must parse as
            // ints and act as percentages that scale the current CarControl settings, so every
            // call multiplies them again. Example: grip 20 multiplies forward grip by 1.2, and
            // maxSpeed -10 multiplies the motor peak by 0.9.
            int maxSpeed = int.Parse(item.values[0]);

            int grip = int.Parse(item.values[1]);
            int gripAngle = int.Parse(item.values[2]);
            CarControl control = GetComponent<CarControl>();
            if (control)
            {
                control.ForwardWheelFriction.grip = control.ForwardWheelFriction.grip * (1 + grip * 0.01f);
                control.SidewaysWheelFriction.grip = control.SidewaysWheelFriction.grip * (1 + gripAngle * 0.01f);
                control.SidewaysWheelFriction.gripRange = control.SidewaysWheelFriction.gripRange * (1 + gripAngle * 0.01f);

                control.motorPerformancePeak = control.motorPerformancePeak * (1 + maxSpeed * 0.01f);
            }
        }

        item = null;
        if (!isAI)
        {
            item = data.GetSelectedItem("tyreMesh");
        }
        if (isAI && upgrade != -1) item = getItem("tyreMesh", upgrade);
        else if (item == null)
        {
            item = data.getFirstFreeItem("tyreMesh");
        }
        if (item != null)
        {
            if (!isAI) item.Select();
            item.Change(gameObject);
        }

        item = null;
        if (!isAI)
        {
            item = data.GetSelectedItem("tyreTexture");
        }
        if (isAI || item == null)
        {
            item = data.getFirstFreeItem("tyreTexture");
        }
        if (item != null)
        {
            if (!isAI) item.Select();
            item.Change(gameObject);
        }

        item = null;
        if (!isAI)
        {
            item = data.GetSelectedItem("lights");
        }
        if (isAI || item == null)
        {
            item = data.getFirstFreeItem("lights");
        }
        if (item != null)
        {
            if (!isAI) item.Select();
            item.Change(gameObject);
        }

        item = null;
        if (!isAI)
        {
            item = data.GetSelectedItem("engineMesh");
        }
        if (isAI && upgrade != -1) item = getItem("engineMesh", upgrade);
        else if (item == null)
        {
            item = data.getFirstFreeItem("engineMesh");
        }
        if (item != null)
        {
            if (!isAI) item.Select();
            item.Change(gameObject);
        }

        gameObject.SendMessage("OnCustomizeFinished");
    }

    /// <summary>
    /// Picks a random item index in each category (Random.Range excludes the upper bound) and
    /// applies only items whose combinationType is NONE; nothing is marked selected.
    /// </summary>
    public void DoRandomCustomize()
    {
        if (owner == string.Empty)
        {
            owner = PlayerPrefsWrapper.GetString("car_body_model", string.Empty);
        }
        if (owner == string.Empty)
        {
            CarListData models = Resources.Load("carsList", typeof(CarListData)) as CarListData;
            owner = models.cars[0].model;
        }
        if (data == null)
        {
            CarItemsData temp = (CarItemsData)Resources.Load(owner + "_items", typeof(CarItemsData));
            data = (CarItemsData)Object.Instantiate(temp);
            data.owner = owner;
        }

        string[] allcategory = data.GetAllCategories();

        foreach (string cat in allcategory)
        {
            int count = data.GetItemsCount(cat);
            int pos = Random.Range(0, count);
            Item item = data.GetItem(cat, pos);
            if (item != null)
            {
                if (item.combinationType == Item.CombinationType.NONE)
                    item.Change(gameObject);
            }
        }
    }

    /// <summary>
    /// Empty; it gives the SendMessage at the end of DoCustomize a receiver.
    /// </summary>
    public void OnCustomizeFinished()
    {
    }


    /// <summary>
    /// Builds owner;category=id pairs from the saved selections, joined with '-', in the order
    /// exhaust, bodyTexture, physics, tyreMesh, tyreTexture, lights, engineMesh, racer. An unsaved
    /// id leaves an empty value. owner is stored lower-cased. Example: owner gt with exhaust id 2
    /// starts as gt;exhaust=2-.
    /// </summary>
    public string Dump()
    {
        string result = string.Empty;
        if (owner == string.Empty)
        {
            owner = PlayerPrefsWrapper.GetString("car_body_model", string.Empty);
        }
        if (owner == string.Empty)
        {
            CarListData models = Resources.Load("carsList", typeof(CarListData)) as CarListData;
            owner = models.cars[0].model;
        }
        owner = owner.ToLower();
        string category = string.Empty;
        string id = string.Empty;

        category = owner + ";" + "exhaust";
        id = PlayerPrefsWrapper.GetString(category, string.Empty);
        result = category + "=" + id + "-";

        category = owner + ";" + "bodyTexture";
        id = PlayerPrefsWrapper.GetString(category, string.Empty);
        result = result + category + "=" + id + "-";

        category = owner + ";" + "physics";
        id = PlayerPrefsWrapper.GetString(category, string.Empty);
        result = result + category + "=" + id + "-";

        category = owner + ";" + "tyreMesh";
        id = PlayerPrefsWrapper.GetString(category, string.Empty);
        result = result + category + "=" + id + "-";

        category = owner + ";" + "tyreTexture";
        id = PlayerPrefsWrapper.GetString(category, string.Empty);
        result = result + category + "=" + id + "-";

        category = owner + ";" + "lights";
        id = PlayerPrefsWrapper.GetString(category, string.Empty);
        result = result + category + "=" + id + "-";

        category = owner + ";" + "engineMesh";
        id = PlayerPrefsWrapper.GetString(category, string.Empty);
        result = result + category + "=" + id + "-";

        category = owner + ";" + "racer";
        id = PlayerPrefsWrapper.GetString(category, string.Empty);
        result = result + category + "=" + id;

        return result;
    }

    /// <summary>
    /// Reads Dump's format by splitting on '-', then '=', and taking the category after ';', so
    /// owner and ids must not contain '-' or '='. An empty id applies the category's first free
    /// item; any other id applies the item with that id. data must already be loaded, as
    /// receiveCustomizeCar ensures. Example: gt;lights=3 applies lights item 3.
    /// </summary>
    public void SetCustomize(string dataString)
    {
        if (owner == string.Empty)
        {
            owner = PlayerPrefsWrapper.GetString("car_body_model", string.Empty);
        }
        if (owner == string.Empty)
        {
            CarListData models = Resources.Load("carsList", typeof(CarListData)) as CarListData;
            owner = models.cars[0].model;
        }
        owner = owner.ToLower();
        foreach (string temp in dataString.Split('-'))
        {
            string[] t = temp.Split('=');
            string fullname = t[0];
            string category = fullname.Split(';')[1];
            string val = t[1];

            if (val == string.Empty)
            {
                Item item = data.getFirstFreeItem(category);
                if (item != null)
                {
                    item.Change(gameObject);
                }
            }
            else
            {
                Item item = data.GetItem(category, val);
                if (item != null) item.Change(gameObject);
            }
        }
    }
}
