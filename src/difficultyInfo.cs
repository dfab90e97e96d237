/*
 * On an Activate message, stores this option's difficulty, laps, opponents, timers and rewards
 * under the configured preference keys and shows some of them on the linked labels. Start can
 * first delete all nine keys so that no choice from an earlier visit is carried over. The xp,
 * money and star values are also pushed to NetworkLobby.
 */
using UnityEngine;

public class difficultyInfo : MonoBehaviour
{
    public string diffkey = "difficulty";
    public string diffValue;
    public bool clearPrefsOnStart = true;

    public string lapKey = "LapNumber";
    public int lapValue = 1;

    public UILabelDynamic lapsLabel;

    public string oppKey = "gameAIPlayers";
    public int oppValue;

    public UILabelDynamic oppLabel;

    public string timeKey = "time";
    public int timeValue = 30;

    public string startTimeKey = "startTime";
    public int startTimeValue = 30;

    public string eliminationTimeKey = "eliminationTime";
    public int eliminationTimeValue = 30;

    public string xpKey = "quickXP";
    public int xpValue = 10;

    public UILabelDynamic xpLabel = null;

    public string moneyKey = "quickMoney";
    public int moneyValue = 100;

    public UILabelDynamic moneyLabel = null;

    public string starKey = "quickStar";
    public int starValue = 15;

    public UILabelDynamic starLabel;

    void Start()
    {
        if (clearPrefsOnStart)
        {
            PlayerPrefsWrapper.DeleteKey(diffkey);
            PlayerPrefsWrapper.DeleteKey(lapKey);
            PlayerPrefsWrapper.DeleteKey(oppKey);
            PlayerPrefsWrapper.DeleteKey(timeKey);
            PlayerPrefsWrapper.DeleteKey(xpKey);
            PlayerPrefsWrapper.DeleteKey(moneyKey);
            PlayerPrefsWrapper.DeleteKey(starKey);
            PlayerPrefsWrapper.DeleteKey(startTimeKey);
            PlayerPrefsWrapper.DeleteKey(eliminationTimeKey);
        }
    }

    void Activate()
    {
        // Read only to decide label updates; the comparison to practice ignores case, and an unset
        // key counts as lap.
        string gameTypeValue = PlayerPrefsWrapper.GetString("selected_gameType", "lap");

        if (Manager.Instance != null && !Manager.Instance.Release)
        {
            Debug.Log("OnClick");
        }

        PlayerPrefsWrapper.SetString(diffkey, diffValue);

        PlayerPrefsWrapper.SetInt(lapKey, lapValue);
        // The lap label is updated in every game type.
        if (lapsLabel != null)
            lapsLabel.TextKey = lapValue.ToString();

        PlayerPrefsWrapper.SetInt(oppKey, oppValue);
        // In practice the opponent, money, xp and star labels are left as they are, such as the
        // zeros gameTypeInfo writes for practice, though the values themselves are still saved.
        if (oppLabel != null && gameTypeValue.ToLower() != "practice")
            oppLabel.TextKey = oppValue.ToString();

        PlayerPrefsWrapper.SetInt(timeKey, timeValue);

        PlayerPrefsWrapper.SetInt(startTimeKey, startTimeValue);

        PlayerPrefsWrapper.SetInt(eliminationTimeKey, eliminationTimeValue);

        PlayerPrefsWrapper.SetInt(xpKey, xpValue);

        PlayerPrefsWrapper.SetInt(moneyKey, moneyValue);

        if (moneyLabel != null && gameTypeValue.ToLower() != "practice")
            moneyLabel.TextKey = moneyValue.ToString();

        PlayerPrefsWrapper.SetInt(xpKey, xpValue);

        if (xpLabel != null && gameTypeValue.ToLower() != "practice")
            xpLabel.TextKey = xpValue.ToString();

        PlayerPrefsWrapper.SetInt(starKey, starValue);

        if (starLabel != null && gameTypeValue.ToLower() != "practice")
            starLabel.TextKey = starValue.ToString();

        // Sent after the local preferences are written, carrying the same three reward values.
        NetworkLobby.SetInt(xpKey, xpValue);
        NetworkLobby.SetInt(moneyKey, moneyValue);
        NetworkLobby.SetInt(starKey, starValue);

    }

}
