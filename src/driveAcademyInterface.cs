/*
 * Tracks the fines a player collects while driving and drives the HUD that shows them. Fines enter
 * through AddNewFine, which grows the in-memory list and the cash and black-point totals.
 * SaveLevelFines writes that list to PlayerPrefsWrapper under keys built from appKey, fine index
 * and level index. GetLevelBPandCash and getAllLevelsFines read those keys back. Update eases the
 * labels toward the totals each frame and, once the selected car exists, turns the wrong-way and
 * off-road changes reported by RacingSystem into fines. The static helpers and levelDAManager
 * reach the one instance through currentDAInt.
 */
using UnityEngine;
using System.Collections.Generic;

public class driveAcademyInterface : MonoBehaviour {
    public UILabel speedLabel;	// reference for desired speed
    public UILabel timeLabel;	// reference for desired time
    public UILabel blackPointsLabel;	// reference for black points label
    public UILabel finesMoneyLabel;	// reference for fines money label
    public UILabel levelLabel; // reference for current level label
    public UISprite finesMoneyIcon;	// reference for fines money icon
    public UISprite blackPointsIcon;	// reference for black points icon
    public UIPanel starsPanel;	// reference for stars panel
    public CarMain carmainObject;	//reference for main car object

    public GameObject driveTestResPanel;	// reference for the drive test result panel object
    public GameObject maincamera; // reference for the main camera object

    public RacingSystem racingSystem;	// reference to the racing system
    public Collider roadCollider;	// reference to the road collider for the course

    public FinesMessagesDataBase fmDB;	// reference for the fines messages data base
    public GameLevels levels;
    public DAFinishMessage finishMessage; // reference to the finish message data base

    /// <summary>
    /// getMoneyAndBP seeds finesMoney and blackPoints from the saved fines of earlier levels, and
    /// AddNewFine adds to them. finesCount counts only the fines added since the last resetFines,
    /// and it alone decides getFinesScore.
    /// </summary>
    public int blackPoints = 0;
    public int finesMoney = 0;
    public int finesCount = 0;

    // this is a helpers to store data on the fine
    public class levelFine {
        public string name;
        public int cash;
        public int level;
        public int bp;
        /// <summary>
        /// level stays 0 with this constructor; only the four-argument form, used when building
        /// currentLevelFines, records which level a fine came from.
        /// </summary>
        public levelFine(string Name, int Cash, int BP) { name = Name; cash = Cash; bp = BP; }
        public levelFine(string Name, int Cash, int BP, int Level) { name = Name; cash = Cash; bp = BP; level = Level; }
    };
    /// <summary>
    /// Fines of the current attempt, not yet persisted; SaveLevelFines writes them and resetFines
    /// empties them.
    /// </summary>
    List<levelFine> fines = new List<levelFine>();
    /// <summary>
    /// getAllLevelsFines fills this with the saved fines of every earlier level, followed by this
    /// attempt's fines.
    /// </summary>
    public List<levelFine> currentLevelFines = new List<levelFine>();

    public static bool stopRacingSystem = false;

    bool wrongWayDrive;
    bool outOfTrack = false;
    bool initcarState;

    float lastWrongWayTime = 0f;
    /// <summary>
    /// Time.time of the last off-road message. Because it starts at 0, no off-road message appears
    /// before 20 seconds of game time have passed.
    /// </summary>
    float lastOutOfTrack = 0f;

    /// <summary>
    /// Plain number last shown in finesMoneyLabel, starting at "0" so the first parse in Update
    /// succeeds.
    /// </summary>
    string lastFineVal = "0";

    static driveAcademyInterface mCurrentDAInt;

    /// <summary>
    /// Searches the scene on first use and caches the result; OnDestroy clears the cache so a later
    /// instance is found again. Returns null when none exists.
    /// </summary>
    public static driveAcademyInterface currentDAInt{
        get{
            if (mCurrentDAInt == null) {
                mCurrentDAInt = FindObjectOfType(typeof(driveAcademyInterface)) as driveAcademyInterface;
            }
            return mCurrentDAInt;
        }
    }

    /// <summary>
    /// -2 (the default) is treated as level 0, which sums nothing, and -1 zeroes both totals. Any
    /// other value sums the saved fines of levels 0 to currentLevel-1, so getMoneyAndBP(3) loads
    /// the totals of levels 0, 1 and 2.
    /// </summary>
    public void getMoneyAndBP(int currentLevel=-2){
        int currentL = (currentLevel == -2)?0:currentLevel;
        GameObject lab = GameObject.Find("moneyLabel");
        GameObject lab2 = GameObject.Find("xpLabel");

        if(currentL == -1){
            finesMoney = 0;
            blackPoints = 0;
        }else{
            Vector2 moneyAndBP = getLevelBPandCash(currentL);

            finesMoney = (int)moneyAndBP.x;
            blackPoints = (int)moneyAndBP.y;
        }
    }

    /// <summary>
    /// True when every level's saved best score reaches its firstStar, and also when there are no
    /// levels. setCurrentLevelScore never stores less than firstStar, so a level finished once
    /// counts.
    /// </summary>
    public bool allLevelsPassed()
    {
        foreach (GameLevels.Level Lev in levels.levels)
        {
            if (PlayerPrefsWrapper.GetInt(levels.appKey + "_LevelScore_Max_" + Lev.levelIndex, 0) < Lev.firstStar)
            {
                return false;
            }
        }
        return true;
    }

    public static void addNewFine(string tag, int cash, int bp){
        currentDAInt.AddNewFine(tag,cash,bp);
    }
    //  Add a new fine to the player
    //  tag = fine label
    //  cash = sub value on total earned money
    //  bp = black points value    
    public void AddNewFine(string tag, int cash, int bp){
        fines.Add(new levelFine(tag, cash, bp));

        finesMoney += cash;
        blackPoints += bp;

        // getFinesScore takes 15 points per fine, whatever the fine's cash or black points.
        finesCount ++;
    }

    public static void saveLevelFines(){
        currentDAInt.SaveLevelFines();
    }

    /// <summary>
    /// Sums cash into x and black points into y over levels 0 to lastLevel-1, reading each level's
    /// _finesCount and then that many indexed entries. Outside play mode it returns zero without
    /// reading anything.
    /// </summary>
    public static Vector2 GetLevelBPandCash(string appKey, int lastLevel)
    {
        Vector2 money_And_BP = Vector2.zero;
        if (!Application.isPlaying)
        { return money_And_BP; }

        for (int levelI = 0; levelI < lastLevel; levelI ++){
            
            int finesCount = PlayerPrefsWrapper.GetInt(appKey + "_finesCount" + levelI, 0);
            for (int fineI = 0; fineI < finesCount; fineI ++){
                money_And_BP.x += PlayerPrefsWrapper.GetInt(appKey + "_fineCash[" + fineI + "]" + levelI, 0);
                money_And_BP.y += PlayerPrefsWrapper.GetInt(appKey + "_fineBP[" + fineI + "]" + levelI, 0);
            }
            
        }
       
        if(Manager.Instance != null && !Manager.Instance.Release) Debug.Log("level is " + lastLevel +" cash and black points is :" + money_And_BP);
        return money_And_BP;
    }

    //  get all black points and total cash from levels passed
    public Vector2 getLevelBPandCash(int lastLevel){
        return GetLevelBPandCash(levels.appKey, lastLevel);
    }

    //  Get all fines from all levels
    public void getAllLevelsFines(){
        // clear current list
        currentLevelFines.Clear();

        // store info to this object

        int currentLevel = levelDAManager.currentLevelMan.currentLevel;

        // Saved fines come first, tagged with the level they were saved under; this attempt's
        // unsaved fines follow, tagged with the current level.
        for (int levelI = 0; levelI < currentLevel; levelI ++){

            int finesCount = PlayerPrefsWrapper.GetInt(levels.appKey + "_finesCount" + levelI, 0);
            for (int fineI = 0; fineI < finesCount; fineI ++){

                string FinesName = PlayerPrefsWrapper.GetString(levels.appKey + "_fineName[" + fineI + "]" + levelI, string.Empty);

                int finesCash = PlayerPrefsWrapper.GetInt(levels.appKey + "_fineCash[" + fineI + "]" + levelI, 0);
                int finesBP = PlayerPrefsWrapper.GetInt(levels.appKey + "_fineBP[" + fineI + "]" + levelI, 0);

                currentLevelFines.Add(new levelFine(FinesName, finesCash, finesBP, levelI));
            }

        }

        for (int i = 0; i < fines.Count; i ++){
            currentLevelFines.Add(new levelFine(fines[i].name, fines[i].cash, fines[i].bp, currentLevel));
        }

        GameObject goPF = (GameObject)Resources.Load("FinesPreviewGUI" );

        GameObject go = (GameObject)Instantiate(goPF);


    }

    /// <summary>
    /// Writes each fine under the current level index, then the count. Entries left from an
    /// earlier, longer save are not removed, but they sit beyond the new count, so readers that
    /// stop at _finesCount skip them.
    /// </summary>
    public void SaveLevelFines(){
        int currentLevel = levelDAManager.currentLevelMan.currentLevel;

        for (int i = 0; i < fines.Count; i ++){
            PlayerPrefsWrapper.SetString(levels.appKey + "_fineName[" + i + "]" + currentLevel, fines[i].name);
            PlayerPrefsWrapper.SetInt(levels.appKey + "_fineCash[" + i + "]" + currentLevel, fines[i].cash );
            PlayerPrefsWrapper.SetInt(levels.appKey + "_fineBP[" + i + "]" + currentLevel, fines[i].bp );
        }
        PlayerPrefsWrapper.SetInt(levels.appKey + "_finesCount" + currentLevel, fines.Count );
    }

    /// <summary>
    /// Clears only the list and the count; finesMoney and blackPoints keep their values until
    /// getMoneyAndBP reloads them.
    /// </summary>
    public static void resetFines(){
        currentDAInt.finesCount = 0;
        currentDAInt.fines.Clear();
    }

    /// <summary>
    /// Thresholds are checked from the highest down, so the first one met picks the animation. For
    /// example, two fines give 70, which plays twoStars when secondStart ≤ 70 &lt; thirdStart.
    /// </summary>
    public static void showScoreStars(){
        if(currentDAInt.starsPanel){
            int score = getFinesScore();
            if(Manager.Instance != null && !Manager.Instance.Release) Debug.Log(score);

            GameLevels.Level currentLevel = currentDAInt.levels.levels[levelDAManager.currentLevelMan.currentLevel];

            if( score >= currentLevel.thirdStart){
                currentDAInt.starsPanel.animation.Play("threeStars");
            }else if(score >= currentLevel.secondStart){
                currentDAInt.starsPanel.animation.Play("twoStars");
            }else if(score >= currentLevel.firstStar){
                currentDAInt.starsPanel.animation.Play("oneStar");
            }else{
                currentDAInt.starsPanel.animation.Play("noStars");
            }
        }else{
            if(Manager.Instance != null && !Manager.Instance.Release) Debug.Log("no stars panel found");
        }
    }

    /// <summary>
    /// 100 minus 15 per fine with a floor of 10: two fines give 70, six give 10, and seven would
    /// give -5 but return 10.
    /// </summary>
    public static int getFinesScore(){
        return Mathf.Max(10, 100 - currentDAInt.finesCount*15);
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset, so the references are
    /// filled in the inspector too; Start repeats the search at run time.
    /// </summary>
    void Reset () {
        initUIControllers();
    }
	
	/// <summary>
	/// Each reference is searched for only while unset, so inspector assignments win. The icons are
	/// looked up under their labels' parents, so the label searches must run first. maincamera and
	/// roadCollider are reassigned on every call, and the last two lines need both labels to have
	/// been found.
	/// </summary>
	public void initUIControllers(){
        UILabel[] labels = FindObjectsOfType(typeof(UILabel)) as UILabel[];

		if(speedLabel == null){
            foreach(UILabel label in labels){
				if(label.name == "Label( DesiredSpeed)"){
                    speedLabel = label;
					break;
				}
			}
		}

		if(timeLabel == null){
            foreach(UILabel label in labels){
				if(label.name == "Label( DesiredTime)"){
                    timeLabel = label;
					break;
				}
			}
		}
		
		if(finesMoneyLabel == null){
            foreach(UILabel label in labels){
				if(label.name == "label(Cash)"){
                    finesMoneyLabel = label;
					break;
				}
			}
		}

		if(blackPointsLabel == null){
            foreach(UILabel label in labels){
				if(label.name == "label(BP)"){
                    blackPointsLabel = label;
					break;
				}
			}
		}

        if (levelLabel == null)
        {
            foreach (UILabel label in labels)
            {
                if (label.name == "label(Level)")
                {
                    levelLabel = label;
                    break;
                }
            }
        }

        if ( blackPointsIcon == null  ){
            blackPointsIcon = utiles.findChildByName<UISprite>(blackPointsLabel.transform.parent, "Sprite (BP)");
        }

        if ( finesMoneyIcon == null  ){
            finesMoneyIcon = utiles.findChildByName<UISprite>(finesMoneyLabel.transform.parent, "Sprite (Cash)");
        }


		if(starsPanel == null){
			starsPanel = utiles.findChildByName<UIPanel>(transform, "Panel - Center Stars");
		}

        if(driveTestResPanel == null){
            driveTestResPanel = GameObject.Find("driveTestResPanel");
        }

        if(carmainObject == null){
            CarMain[] cars = FindObjectsOfType(typeof(CarMain)) as CarMain[];
            foreach(CarMain car in cars){
                if(car.name == "MAIN"){
                    carmainObject = car;
                    break;
                }
            }
        }

        if(racingSystem == null){
            racingSystem = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
        }

        if ( fmDB == null ){
            fmDB = FinesMessagesDataBase.loadInstance();
        }

        if ( levels == null ){
            levels = FindObjectOfType(typeof(GameLevels)) as GameLevels;
        }


        maincamera = GameObject.Find("Main Camera");
        
        roadCollider = utiles.findObjectByName<Collider>("Object01"); 
        
        finesMoneyLabel.mFixArabic = false;
        blackPointsLabel.mFixArabic = false;
    }
	
	// get int value for UI letters
	int intGoToInt(int i, int j){
        // Moves i toward j by 100 while more than 200 away, by 10 while more than 50 away, else by
        // 1. From 0 toward 400 the label shows 100, 200, 210 … 350, 351 … 400.
        int d = Mathf.Abs(i - j);
        if (d == 0) return j;
        int s = (d > 200) ? 100 : ((d > 50) ? 10 : 1);
        return (int)Mathf.MoveTowards(i, j, s);
	}
	
	void Start () {
		initUIControllers();
	}

	void Update () {
		int nextValue = 0;
		string targetLabel = string.Empty;

        if (finesMoneyLabel != null)
        {
            // Parses lastFineVal rather than the label, because the label shows a "- " prefix for
            // any nonzero amount.
            nextValue = intGoToInt(int.Parse(lastFineVal), finesMoney);
            targetLabel = nextValue.ToString();
            if (targetLabel != lastFineVal)
            {
                lastFineVal = targetLabel;
                if (nextValue == 0)
                {
                    finesMoneyLabel.text = lastFineVal;
                }
                else
                {
                    finesMoneyLabel.text = "- " + lastFineVal;
                }

                // Starts the icon animation only when it is idle, so a count that changes every
                // frame doesn't restart it each time.
                if (!finesMoneyIcon.animation.isPlaying)
                {
                    finesMoneyIcon.animation.Play();
                }
            }
        }
		
		if(blackPointsLabel != null){
			// This parses the label's own text, so it must hold a plain integer when play starts
			// or int.Parse throws.
			nextValue = intGoToInt(int.Parse(blackPointsLabel.text), blackPoints);
			targetLabel = nextValue.ToString();
			if(targetLabel != blackPointsLabel.text){
				blackPointsLabel.text = targetLabel;
				if(!blackPointsIcon.animation.isPlaying){
					blackPointsIcon.animation.Play();
				}
			}
		}
		
		if(!initcarState){
			// Waits for the selected car. Assigning each light property to itself then pushes the
			// stored flags to the car, since the setters skip the car while it is missing. Fine
			// detection begins only after this.
			if(carmainObject && carmainObject.getSelectedCar()){
				enableHazardLight = enableHazardLight;
                enableFogLight = enableFogLight;
                
                initcarState = true;
                
                // init infoBoards to off, get the infoBoard from the car
                InfoBoard infoBoard = carmainObject.getSelectedCar().gameObject.GetComponentInChildren<InfoBoard>();

                if (infoBoard != null)
                {
                    infoBoard.gameObject.SetActiveRecursively(false);
                }
			}
		}else{
			// Only the change into wrong-way driving adds a fine of 400 cash and 4 black points.
			// Staying on the wrong way doesn't repeat it, and leaving it adds nothing.
			if(wrongWayDrive != racingSystem.isInWrongWay){
				wrongWayDrive = racingSystem.isInWrongWay;
				if(wrongWayDrive){
                    addNewFine("wrongway", 400, 4);

                    FinesMessagesDataBase.MessageIndecator mi = fmDB.GetMessageId("wrongway", FinesMessagesDataBase.eMessageType.start);

                    if(mi != null){
                        messageShowSystem.ShowMessage(1f, 1f, null, null, mi);
                    }else{
                        Debug.LogError("fine not found");
                    }
				}
			}

			if(outOfTrack != racingSystem.isOutOfRoad){
				outOfTrack = racingSystem.isOutOfRoad;
				// Each entry off the road is fined 200 and 2 black points, but the message below
				// shows at most once per 20 seconds of Time.time.
				if(outOfTrack){
                    addNewFine("Outoftheway", 200, 2);
				}

				if(outOfTrack && (Time.time - lastOutOfTrack > 20)){
					lastOutOfTrack = Time.time;
					// play the outoftheway sound

                    FinesMessagesDataBase.MessageIndecator mi = fmDB.GetMessageId("Outoftheway", FinesMessagesDataBase.eMessageType.start);

                    if(mi != null){
                        messageShowSystem.ShowMessage(1f, 1f, null, null, mi);
                    }else{
                        Debug.LogError("fine not found");
                    }
				}
			}

		}
	}
	
	// local properties
	private bool mEnableFogLight = false;
	/// <summary>
	/// Stores the flag and, when a selected car exists, enables or disables its children named
	/// volumeFogLight. Without a car only the flag changes, and Update applies it later.
	/// </summary>
	public bool enableFogLight{
		set{
			mEnableFogLight = value;
			if(carmainObject && carmainObject.getSelectedCar()){
				utiles.enableChildrenByName(carmainObject.getSelectedCar().gameObject.transform, value,"volumeFogLight");
			}
		}
		get{
			return mEnableFogLight;
		}
	}
	
	private bool mEnableHazardLight = false;
	/// <summary>
	/// Same pattern as enableFogLight, for children named HazardLight.
	/// </summary>
	public bool enableHazardLight{
		set{
			mEnableHazardLight = value;
			if(carmainObject && carmainObject.getSelectedCar()){
				utiles.enableChildrenByName(carmainObject.getSelectedCar().gameObject.transform, value,"HazardLight");
			}
		}
		get{
			return mEnableHazardLight;
		}
	}
	
	// remote events handling
	
	void doHazardLight(bool val){
		enableHazardLight = val;
	}
	
	void doHeadLight(bool val){
		// The head-light event drives the fog-light property and so the volumeFogLight children.
		enableFogLight = val;
	}
	
	void OnGUI(){
	}

    void OnDestroy() {
        if (mCurrentDAInt == this) {
            mCurrentDAInt = null;
        }
    }

	
}
