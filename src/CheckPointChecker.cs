/*
 * Tracks one car's race progress and finish position. Update turns the AI's track position into a
 * percentage of the lap, measured from the first checkpoint. It counts laps when the car wraps
 * past the start, and once the whole race reaches 100 percent it stops the car and calls
 * AddToFinishList. Finish slots live in the RacingSystem's shared finishedCars list, filled from
 * the front here or from the end by AddToFinishListFromLast; on a network the server's setOrder
 * RPC repeats the slot on every peer. UpdateResultMenu then gathers the player's saved license and
 * fine counters and refreshes the leaderboard, while PassCheckPoint enforces checkpoint order and
 * time bonuses and OnCollisionEnter counts crashes.
 */
using System.Collections.Generic;
using UnityEngine;

public class CheckPointChecker : MonoBehaviour
{
    GuiManager gui;
    RacingSystem system;
    CheckpointMode cpMode;
    CarMain carMain;
    AI4EdyVehiclePhysics ai;
    /// <summary>
    /// Holds in-order checkpoint passes only, because PassCheckPoint drops repeats and out-of-order
    /// ones; HasPassedAllCheckpoints compares its count with checkpoints times laps.
    /// </summary>
    List<CheckPoint> passed;
    /// <summary>
    /// Whole-race progress in percent, where 100 means finished; Update derives it from lap and
    /// TrackPercentage.
    /// </summary>
    public float TotalTrackPercentage;
    /// <summary>
    /// Progress in the current lap, 0 to 100 counted from the first checkpoint, or -1 until the
    /// first measurement.
    /// </summary>
    public float TrackPercentage;
    float oldTrackPercentage;
    /// <summary>
    /// Starts at -1, so the first forward crossing of the start brings it to 0.
    /// </summary>
    public int lap;
    public bool firstcheckisPassed;
    CheckPoint nextCheckPoint;
    CheckPoint lastCheckPoint;
    public float lastPassedTime;
    public float lastTime;
    public string selectedGameType;
    /// <summary>
    /// Index of this car in system.finishedCars, set when it finishes.
    /// </summary>
    public int order;
    public int LicenseValid;
    public int LicenseInvalid;
    public int blackPoints;
    public int totalFines;
    public int crashCount;
    public bool sparkOnCollision = true;
    public string sparkFile = "sparksParticles";
    /// <summary>
    /// Start overwrites this with the CheckpointMode's DefaultTime, and PassCheckPoint raises it.
    /// </summary>
    public float timeLeftToReachNextCheckpoint = 60f;
    public string playerName = string.Empty;
    int groundLayer;
    GameObject sparkModel;
    void Awake()
    {
        passed = new List<CheckPoint>();
        lap = -1;
        firstcheckisPassed = false;
        // The -1 values mean not measured yet; with oldTrackPercentage at -1 the first Update
        // cannot count a lap crossing.
        oldTrackPercentage = -1f;
        TrackPercentage = -1f;
        TotalTrackPercentage = 0;
    }
    void Start()
    {
        if (system == null)
            system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
        gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;

        ai = GetComponent<AI4EdyVehiclePhysics>();
        // Expects a scene object named MAIN that carries a CarMain.
        carMain = GameObject.Find("MAIN").GetComponent<CarMain>();
        selectedGameType = PlayerPrefsWrapper.GetString("selected_gameType", "lap");
        if (cpMode == null)
        {
            cpMode = FindObjectOfType(typeof(CheckpointMode)) as CheckpointMode;
        }
        // Requires a CheckpointMode somewhere in the scene.
        timeLeftToReachNextCheckpoint = cpMode.DefaultTime;
        groundLayer = LayerMask.NameToLayer("Ground");
        // Resources.Load returns null when the prefab is missing, and OnCollisionEnter checks for
        // that before spawning sparks.
        sparkModel = (GameObject)Resources.Load(sparkFile, typeof(GameObject));
    }
    void Update()
    {
        if (system == null || system.CheckPoints.Count == 0)
            return;
        // Returning when there are no laps also keeps the division by LapNumber below from
        // dividing by zero.
        if (system.LapNumber == 0)
        {
            return;
        }
        // A value of -1 from the AI means its position on the track is not known yet.
        if (ai.proRacingAI.trackPercentage == -1)
        {
            return;
        }

        // Shifts the AI's position, a fraction of the lap, so the first checkpoint becomes zero,
        // and wraps a negative value once. Example: AI at 0.1 and first checkpoint at 0.9 give
        // -0.8, then 0.2, so TrackPercentage is 20.
        float percent = ai.proRacingAI.trackPercentage - system.CheckPoints[0].trackPercentage;
        if (percent < 0)
        {
            percent += 1;
        }
        // The value can still be negative only if the raw position lay more than a full lap below
        // the first checkpoint; such frames are skipped.
        if (percent < 0)
        {
            if (Manager.Instance != null && !Manager.Instance.Release) Debug.Log("Strange this happen at respawn car");
            return;
        }
        TrackPercentage = percent * 100;

        if (oldTrackPercentage != -1)
        {
            // A jump from above 80 to below 20 means the car crossed the start going forwards, and
            // the reverse jump means it backed over it, so that lap is taken back. The wide 20 and
            // 80 bands keep normal frame-to-frame movement from counting.
            if (oldTrackPercentage > 80 && TrackPercentage < 20)
            {
                lap++;
                // CarFinishedLap is reported only when no levelDAManager.currentLevelMan is set.
                if (levelDAManager.currentLevelMan == null)
                    system.CarFinishedLap(this);
            }
            if (oldTrackPercentage < 20 && TrackPercentage > 80)
            {
                lap--;
            }
        }
        oldTrackPercentage = TrackPercentage;

        // Example with 3 laps: lap 1 and TrackPercentage 50 give (50 + 100) / 3 = 50 percent, and
        // the total reaches 100 once lap equals LapNumber.
        float lapPercent = lap * 100;
        TotalTrackPercentage = (TrackPercentage + lapPercent) / system.LapNumber;
        // When a currentLevelMan exists, none of the finish handling below runs.
        if (levelDAManager.currentLevelMan)
        {
            return;
        }
        if (TotalTrackPercentage >= 100)
        {
            if (Manager.Instance != null && !Manager.Instance.Release) Debug.Log("game is finished");
            ai.applyInput = false;
            // Raising the stuck-before-respawn time to 100 delays any respawn of the stopped car.
            ai.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 100;
            CarControl control = GetComponent<CarControl>();
            if (control)
            {
                control.motorInput = 0;
            }
            // Only the checker that the RacingSystem holds as its checkPointChecker turns off the
            // input relay.
            if (this == system.checkPointChecker)
            {
                RelayGUIInput inputs = FindObjectOfType(typeof(RelayGUIInput)) as RelayGUIInput;
                if (inputs)
                {
                    inputs.enableControls = false;
                }
            }
            // Disabling the component stops Update, so this finish block runs once.
            enabled = false;

            GameObject obj = transform.FindChild("cone").gameObject;
            MeshRenderer ren = obj.GetComponent<MeshRenderer>();
            ren.materials[0].color = Color.black;
            AddToFinishList();
        }
    }

    /// <summary>
    /// Picks a display name. It starts with the object's name, replaces it with the InfoBoard
    /// driver label key when that component is present, and in single player uses the saved
    /// playerName (default Brave) for the main player. Expects a child named InfoBoard.
    /// </summary>
    public static string CheckPlayerName(GameObject obj, bool isMainPlayer)
    {
        string name = "unknown";
        name = obj.name;
        GameObject infoBoardObj = obj.transform.FindChild("InfoBoard").gameObject;
        InfoBoard info = infoBoardObj.GetComponent<InfoBoard>();
        if (info)
        {
            name = info.driverLabel.TextKey;
        }
        if (!NetworkLobby.IsMultiplayer())
        {
            if (isMainPlayer)
            {
                name = PlayerPrefsWrapper.GetString("playerName", "Brave");
            }
        }

        return name;
    }
    /// <summary>
    /// Marks the car finished. On single player or the server, and only when IsPlayerFinish says
    /// the car has no slot yet, it takes the first empty slot in finishedCars or appends, and order
    /// becomes that index. The server then sends setOrder buffered to all peers, itself included,
    /// so every copy of the list holds the same slot and late joiners replay it. Single player goes
    /// straight to UpdateResultMenu.
    /// </summary>
    public void AddToFinishList()
    {
        GameObject obj = transform.FindChild("cone").gameObject;
        MeshRenderer ren = obj.GetComponent<MeshRenderer>();
        ren.materials[0].color = Color.black;
        ai.applyInput = false;
        ai.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 100;
        if (!NetworkLobby.IsMultiplayer() || Network.isServer)
        {
            enabled = false;
            if (!system.IsPlayerFinish(gameObject))
            {

                bool assigned = false;
                // Null slots come from setOrder clearing or padding and from
                // AddToFinishListFromLast padding, so they are reused before the list grows.
                for (int i = 0; i < system.finishedCars.Count; i++)
                {
                    if (system.finishedCars[i] == null)
                    {
                        RacingSystem.PlayerInfo info = new RacingSystem.PlayerInfo();
                        info.name = string.Empty;
                        info.obj = gameObject;
                        system.finishedCars[i] = info;
                        assigned = true;
                        order = i;
                        break;
                    }
                }
                if (!assigned)
                {
                    RacingSystem.PlayerInfo info = new RacingSystem.PlayerInfo();
                    info.name = string.Empty;
                    info.obj = gameObject;
                    system.finishedCars.Add(info);
                    order = system.finishedCars.Count - 1;
                }
            }
        }
        if (Network.isServer) networkView.RPC("setOrder", RPCMode.AllBuffered, order);
        if (!NetworkLobby.IsMultiplayer())
        {
            UpdateResultMenu();
        }

    }

    /// <summary>
    /// Places the car in the last empty slot instead of the first, so cars placed this way take the
    /// highest free positions. It then rewrites order on every finisher's checker. Unlike
    /// AddToFinishList it does not check for multiplayer and always calls UpdateResultMenu.
    /// </summary>
    public void AddToFinishListFromLast()
    {
        // Pads the list with empty slots up to one per car (the rivals and the player), so there
        // is room to fill from the end.
        if (system.finishedCars.Count <= system.maxJointedCars)
        {
            // Example: 2 entries and maxJointedCars 5 add nulls at indices 2 through 5, giving 6
            // slots.
            for (int i = system.finishedCars.Count; i <= system.maxJointedCars; i++)
            {
                system.finishedCars.Add(null);
            }
        }
        GameObject obj = transform.FindChild("cone").gameObject;
        MeshRenderer ren = obj.GetComponent<MeshRenderer>();
        ren.materials[0].color = Color.black;
        enabled = false;
        if (!system.IsPlayerFinish(gameObject))
        {
            bool assigned = false;
            // Scanning from the end gives the car the highest free index.
            for (int i = system.finishedCars.Count - 1; i >= 0; i--)
            {
                if (system.finishedCars[i] == null)
                {
                    RacingSystem.PlayerInfo info = new RacingSystem.PlayerInfo();
                    info.name = string.Empty;
                    info.obj = gameObject;
                    system.finishedCars[i] = info;
                    assigned = true;
                    order = i;
                    break;
                }
            }
            if (!assigned)
            {
                if (Manager.Instance != null && !Manager.Instance.Release) Debug.Log("AddToFinishListFromLast not added");
            }
        }
        // Each filled slot's checker gets its current index, so every order field matches the list
        // after padding.
        for (int i = 0; i < system.finishedCars.Count; i++)
        {
            if (system.finishedCars[i] == null)
            {
                continue;
            }
            CheckPointChecker checker = system.finishedCars[i].obj.GetComponent<CheckPointChecker>();
            checker.order = i;

        }

        UpdateResultMenu();
    }

    /// <summary>
    /// Only the car the RacingSystem treats as its carObject ends the game and loads the saved
    /// license, black-point and fine counters. totalFines is the sum of the wrong-way, crash and
    /// out-of-track counts, and in multiplayer these values and order go buffered to the other
    /// peers through updateResultRPC. The leaderboard row is refreshed here except on network
    /// clients.
    /// </summary>
    private void UpdateResultMenu()
    {
        if (system.carObject == gameObject)
        {
            system.OnGameFinished();
            LicenseValid = PlayerPrefsWrapper.GetInt("LicenseValid", 0);
            LicenseInvalid = PlayerPrefsWrapper.GetInt("LicenseInvalid", 0);
            blackPoints = PlayerPrefsWrapper.GetInt("BlackPoints", 0);
            int wrongwayCount = PlayerPrefsWrapper.GetInt("wrongwayCount");
            int crashFinesCount = PlayerPrefsWrapper.GetInt("crashFinesCount");
            int outOfTrackCount = PlayerPrefsWrapper.GetInt("outOfTrackCount");
            totalFines = wrongwayCount + crashFinesCount + outOfTrackCount;
            playerName = CheckPlayerName(gameObject, system.carObject == gameObject);
            if (NetworkLobby.IsMultiplayer())
            {
                networkView.RPC("updateResultRPC", RPCMode.OthersBuffered, LicenseValid, LicenseInvalid, blackPoints, totalFines, order, playerName);
            }

        }
        else
        {
            playerName = CheckPlayerName(gameObject, system.carObject == gameObject);
        }

        RaceResults results = (RaceResults)FindObjectOfType(typeof(RaceResults));
        if (results != null && !Network.isClient)
        {
            results.UpdateLeaderboardFor(gameObject);
        }

    }

    /// <summary>
    /// Receives another peer's result values, sent buffered by UpdateResultMenu, copies them onto
    /// this car's checker and refreshes its leaderboard row.
    /// </summary>
    [RPC]
    private void updateResultRPC(int LicenseValid, int LicenseInvalid, int blackPoints, int totalFines, int order, string playerName)
    {

        this.LicenseValid = LicenseValid;
        this.LicenseInvalid = LicenseInvalid;
        this.blackPoints = blackPoints;
        this.totalFines = totalFines;
        this.order = order;
        this.playerName = playerName;
        RaceResults results = (RaceResults)FindObjectOfType(typeof(RaceResults));
        if (results != null)
        {
            results.UpdateLeaderboardFor(gameObject);
        }


    }


    /// <summary>
    /// Runs on every peer through the server's buffered RPC. It rejects negative indices, clears
    /// any slot this car already holds so the car appears once, pads finishedCars with nulls until
    /// the index exists, and stores the car there. Example: order 3 on a one-entry list adds three
    /// nulls, which makes slot 3 available.
    /// </summary>
    [RPC]
    private void setOrder(int order)
    {
        if (order < 0)
        {
            Debug.LogError("wrong order");
            return;
        }
        this.order = order;
        // Looked up again in case Start has not set it yet.
        if (system == null)
            system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;

        for (int i = 0; i < system.finishedCars.Count; i++)
        {
            if (system.finishedCars[i] != null && system.finishedCars[i].obj == gameObject)
            {
                system.finishedCars[i] = null;
            }
        }
        while (system.finishedCars.Count <= order)
        {
            system.finishedCars.Add(null);
        }
        RacingSystem.PlayerInfo info = new RacingSystem.PlayerInfo();
        info.name = string.Empty;
        info.obj = gameObject;
        system.finishedCars[order] = info;
        UpdateResultMenu();
    }

    /// <summary>
    /// Example: 5 checkpoints and 3 laps need 15 in-order passes.
    /// </summary>
    public bool HasPassedAllCheckpoints()
    {
        int totalAmount = (system.CheckPoints.Count * system.LapNumber);
        if (passed.Count >= totalAmount)
            return true;
        else
            return false;
    }

    /// <summary>
    /// lastPassedTime is set before any filtering, so it changes even for repeated or out-of-order
    /// checkpoints. Only the expected next checkpoint counts, beginning with the first entry in
    /// system.CheckPoints.
    /// </summary>
    public void PassCheckPoint(CheckPoint checkpoint)
    {
        if (system == null || system.CheckPoints == null)
            return;
        lastPassedTime = Time.time;

        // The same checkpoint twice in a row is ignored.
        if (lastCheckPoint == checkpoint)
            return;

        if (nextCheckPoint == null)
            nextCheckPoint = system.CheckPoints[0];

        // check if passed checkpoints are in order
        if (checkpoint != nextCheckPoint)
            return;

        lastCheckPoint = checkpoint;

        // get next checkpoint from the checkpoints collection
        for (int i = 0; i < system.CheckPoints.Count; i++)
        {
            if (system.CheckPoints[i] == nextCheckPoint)
            {
                if (i < system.CheckPoints.Count - 1)
                {
                    nextCheckPoint = system.CheckPoints[i + 1];
                }
                else
                {
                    nextCheckPoint = system.CheckPoints[0];
                }
                break;
            }
        }
        // Only the RacingSystem's own checkPointChecker activates the next checkpoint and
        // deactivates all the others.
        if (this == system.checkPointChecker)
        {
            foreach (CheckPoint check in system.CheckPoints)
            {
                if (check == nextCheckPoint)
                {
                    check.Activate();
                }
                else
                {
                    check.DeActivate();
                }
            }
        }
        // The bonus plus one is added only from the second counted pass on. The first counted pass
        // is always checkpoint 0, which instead starts the clock in lastTime.
        if (firstcheckisPassed)
        {
            timeLeftToReachNextCheckpoint += checkpoint.timeBonus + 1;
        }
        // if this is the first
        if (system.CheckPoints[0] == checkpoint && !firstcheckisPassed)
        {
            firstcheckisPassed = true;
            lastTime = Time.time;
        }
        passed.Add(checkpoint);
    }
    /// <summary>
    /// Counts a crash when the impact speed along the contact normal is at least 1 unit per second,
    /// ignoring the Ground layer. Example: 4 units per second at 60 degrees to the normal gives 4 ×
    /// 0.5 = 2 and counts, while at 80 degrees it gives about 0.7 and does not.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == groundLayer) return;

        Vector3 velocity = collision.relativeVelocity;
        if (collision.contacts == null || collision.contacts.Length == 0) return;
        float relativeAngle = Vector3.Angle(collision.contacts[0].normal, velocity);
        float cosRelativeAngle = Mathf.Abs(Mathf.Cos(relativeAngle * Mathf.Deg2Rad));
        if (velocity.magnitude * cosRelativeAngle >= 1)
        {
            // Hits on objects without a rigidbody count, and so do hits on any rigidbody other
            // than this car's own.
            if (collision.gameObject.rigidbody == null) crashCount++;
            else if (collision.gameObject.rigidbody != null && collision.gameObject.rigidbody != rigidbody) crashCount++;
            // Sparks appear only for the carObject car, face backwards along the car and are
            // destroyed after one second.
            if (system.carObject == gameObject && sparkOnCollision && sparkModel != null)
            {
                GameObject spark = (GameObject)Instantiate(sparkModel);
                spark.name = "spark";
                spark.transform.position = collision.contacts[0].point;
                spark.transform.forward = -transform.forward;
                Destroy(spark, 1);
            }
        }
    }
}
