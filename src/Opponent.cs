/*
 * Serializable settings for one rival driver: name, car model, image, plate, flag, boss flag, an
 * upgrade level (-1 by default) with an override switch, driving stats, and two keep-around-player
 * speed factors that default to 1.
 */
using System;

[System.Serializable]
public class Opponent
{
    public string name;
    public string model;
    public string image;
    public string plateCode;
    public string plateNumber;
    public string flag;
    public bool isBoss;
    public int upgrade = -1;
    public bool overrideUpgrade = false;
    public float speed;
    public float acceleration;
    public float handling;
    public float keepAroundPlayerSpeedUp = 1;
    public float keepAroundPlayerSpeedDown = 1;
    
    public Opponent()
    {



    }

    /// <summary>
    /// Copies all fourteen fields; they are strings and plain values, so the copy shares nothing
    /// that can be changed through it.
    /// </summary>
    public Opponent(Opponent opp)
    {

        name = opp.name;
        model = opp.model;
        image = opp.image;
        plateCode = opp.plateCode;
        plateNumber = opp.plateNumber;
        flag = opp.flag;
        isBoss = opp.isBoss;
        upgrade = opp.upgrade;
        overrideUpgrade = opp.overrideUpgrade;
        speed = opp.speed;
        acceleration = opp.acceleration;
        handling = opp.handling;
        keepAroundPlayerSpeedUp = opp.keepAroundPlayerSpeedUp;
        keepAroundPlayerSpeedDown = opp.keepAroundPlayerSpeedDown;
    }


}
