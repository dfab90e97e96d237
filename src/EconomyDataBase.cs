/*
 * Asset holding a list of economy entries, each a key with star, money, xp and extra values, which
 * EconomyManager indexes by key.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EconomyDataBase : ScriptableObject
{
    public List<EconomyData> items;
    [System.Serializable]
    public class EconomyData
    {
        public string key;
        public int star;
        public int money;
        public int xp;
        public string extra;
        /// <summary>
        /// GetDataForKey returns an entry with these defaults for an unknown key.
        /// </summary>
        public EconomyData()
        {
            key = "nil";
            star = 0;
            money = 0;
            xp = 0;
            extra = "nil";
        }
    }
}
