/*
 * Serializable pair of fine cash and black points, defaulting to 500 and 2.
 */
using UnityEngine;

[System.Serializable]
public class fineData{
    public int fineMoney = 500;
    public int fineBlackPoints = 2;

    public fineData(int fineM, int fineBP){
        fineMoney = fineM;
        fineBlackPoints = fineBP;
    }
}
