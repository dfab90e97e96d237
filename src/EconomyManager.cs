/*
 * Lazily created singleton that loads the EconomyDataBase asset from Resources and indexes its
 * entries by key in a static dictionary. GetDataForKey returns the stored entry, or a new default
 * entry for an unknown key.
 */
using System.Collections.Generic;
using UnityEngine;

public class EconomyManager
{
    private static EconomyManager instance = null;
    public static Dictionary<string, EconomyDataBase.EconomyData> items;
    public EconomyManager()
    {
        EconomyDataBase data = (EconomyDataBase)Resources.Load("EconomyDataBase", typeof(EconomyDataBase));
        items = new Dictionary<string, EconomyDataBase.EconomyData>();
        // A missing asset leaves the dictionary empty, so every lookup gets a default entry.
        if (data == null)
        {
            return;
        }
        for (int i = 0; i < data.items.Count; i++)
        {
            // Dictionary.Add throws on a repeated key, so keys in the asset must be unique.
            items.Add(data.items[i].key, data.items[i]);
        }
    }
    public static EconomyManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new EconomyManager();
            }
            return instance;
        }
    }
    public EconomyDataBase.EconomyData GetDataForKey(string key)
    {
        if (items == null)
        {
            return null;
        }
        if (items.ContainsKey(key))
        {
            return items[key];
        }
        // A new default entry is made on each call and is not stored.
        return new EconomyDataBase.EconomyData();
    }
}
