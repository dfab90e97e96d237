/*
 * Builds the end-of-race results screen and settles the race's rewards. Start hides the board
 * elements and in-race UI, then picks the mode: multiplayer when networked, otherwise the saved
 * mode. It builds a GameInfo from prefs, lobby values or the career events list. When the race has
 * finished, it records win and loss streaks, awards stars, money, XP and level, updates statistics
 * and fills the leaderboard. UpdateLeaderboardFor draws one row per finished car through updateRow
 * and, outside multiplayer, checks licenses and runs updateMoney for black points, revocation and
 * the multiplied prize. prizeCredited (set in Start) and cameBackFromChampionship (set in
 * ShowRaceResult) decide whether updateMoney credits the bonus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Race results class. responsible to show race results at the end of the race (up to 3 competitors).
/// </summary>
public class RaceResults : MonoBehaviour
{
	/// <summary>
	/// Board text label.
	/// </summary>
	public UILabelDynamic labelPosition;	
	
	/// <summary>
	/// Text label.
	/// </summary>
	public UILabelDynamic labelPositionTextA;
	
	/// <summary>
	/// Board texture.
	/// </summary>
	public UITextureDynamic textureXP;
	
	/// <summary>
	/// Board label.
	/// </summary>
	public UILabelDynamic labelFineWrongWay, labelFineOutOfTrack, labelFineCrash, labelBlackPoints, labelBlackPointsText ;
	
	/// <summary>
	/// Board texture.
	/// </summary>
	public UITextureDynamic textureBlackPoints, nolicenseImage ;
	
	/// <summary>
	/// Character multiplier value.
	/// </summary>
	public int multiplerValue;
	
	/// <summary>
	/// Leader-board position label.
	/// </summary>
	public UILabelDynamic[] labelLeaderboardPos;
	
	/// <summary>
	/// Leader-board driver label.
	/// </summary>
	public UILabelDynamic[] labelLeaderboardDriver;
	
	/// <summary>
	/// Leader-board stars label.
	/// </summary>
	public UILabelDynamic[] labelLeaderboardStars;
	
	/// <summary>
	/// Leader-board money label.
	/// </summary>
	public UILabelDynamic[] labelLeaderboardMoney;
	
	/// <summary>
	/// License icon image.
	/// </summary>
	public UITextureDynamic[] licenseImages;
	
	/// <summary>
	/// BOARD back images.
	/// </summary>
	public GameObject[] multiImages;
	
	/// <summary>
	/// Current game money.
	/// </summary>
	public int currentGameMoney;
	
	/// <summary>
	/// The racing system class.
	/// </summary>
	public RacingSystem racingSystem;
	
	/// <summary>
	/// The car main class.
	/// </summary>
	public CarMain carMain;
	
	/// <summary>
	/// The car control class.
	/// </summary>
	public CarControl carControl;
	
	/// <summary>
	/// The game mode.
	/// </summary>
	private string selectedGameMode = "quickrace";
	
	/// <summary>
	/// The current game info.
	/// </summary>
	private GameInfo currentGame = null;
	
	/// <summary>
	/// indicates licence is valid.
	/// </summary>
	public static string LicenseValidKey = "LicenseValid";
	
	/// <summary>
	/// The license invalid.
	/// </summary>
	public static string LicenseInvalidKey = "LicenseInvalid";
	
	/// <summary>
	/// The black points preference key.
	/// </summary>
	public string blackPointsKey = "BlackPoints";
	
	/// <summary>
	/// The max black points.
	/// </summary>
	public int maxBlackPoints = 24;
	
	/// <summary>
	/// The fine per black point.
	/// </summary>
	public int finePerBlackPoint = 5;
	
	/// <summary>
	/// if true, came from championship.
	/// </summary>
	private bool cameBackFromChampionship = false;
	// Set when Start credits the base prize, which updateMoney's multiplier builds on.
	private bool prizeCredited = false;
	
	/// <summary>
	/// The main menu panel for quickrace.
	/// </summary>
	public Transform quickracePanel;
	
	/// <summary>
	/// The main menu panel for career.
	/// </summary>
	public Transform careerPanel;
	
	/// <summary>
	/// The server panel.
	/// </summary>
	public Transform serverPanel;
	
	/// <summary>
	/// The client panel.
	/// </summary>
	public Transform clientPanel;
	
	/// <summary>
	/// The championButton;
	/// </summary>
	public GameObject championButton;
	
	
	/// <summary>
	/// The thisFsm.
	/// </summary>
	public PlayMakerFSM thisFsm;
	
	/// <summary>
	/// Raises the facebook button event.
	/// </summary>
	public void OnFacebookButton()
	{
		// The share manager is looked up by name on every press. If the scene has no such object,
		// the button does nothing. DontRequireReceiver means no error is raised when the object
		// has no PostScore method.
		GameObject facebookUIManager = GameObject.Find("FacebookUIManager");
				
		if(facebookUIManager != null)
		{
			facebookUIManager.SendMessage ("PostScore", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// This logging pattern recurs through the class. The Manager.Instance null check comes
		// first, so nothing is logged, and nothing fails, before a Manager exists. Logging happens
		// only when the build is not marked Release.
		if ((Manager.Instance != null) && (!Manager.Instance.Release)) 
		{
			Debug.Log ("RaceResults awake");
		}
		
		// FindChild looks only among this transform's children by name. A missing button leaves
		// btnFacebook null, and both branches below check for that.
		Transform fbtwButton = transform.FindChild("fbtwButton");
		GameObject btnFacebook = fbtwButton != null ? fbtwButton.gameObject : null;
		
		// IPAD or IPHONE or android
		if(		Application.platform == RuntimePlatform.IPhonePlayer || 
				Application.platform == RuntimePlatform.IPhonePlayer || 
				Application.platform == RuntimePlatform.Android)	
		{
				// The share button is switched on only on iPhone and Android players. On any other
				// platform the else branch switches it off.
				if(btnFacebook!=null)
				{
					btnFacebook.SetActive(true);
				}
		}
		else
		{
			if(btnFacebook!=null)
			{
				btnFacebook.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () 
	{	
		// Any running commentary is stopped if an object named CommentaryManager exists. The bare
		// object test uses Unity's implicit bool conversion on the found object.
		GameObject goCommentaryManager = GameObject.Find ("CommentaryManager");
		if ( goCommentaryManager )
			goCommentaryManager.SendMessage("Stop", SendMessageOptions.DontRequireReceiver);
		
		if ((Manager.Instance != null) && (!Manager.Instance.Release)) 
		{
			Debug.Log ("RaceResults onStart");
		}
		
		// Every leaderboard row element starts hidden. updateRow switches on only the rows at
		// indexes of cars that finished, so unused rows stay hidden. Unlike the single boards
		// below, the array elements are used without null checks, so each must be assigned.
		foreach(UILabelDynamic labelPos in labelLeaderboardPos)
		{
			labelPos.gameObject.SetActive(false);
		}
		
		foreach(UILabelDynamic labelDriver in labelLeaderboardDriver)
		{
			labelDriver.gameObject.SetActive(false);
		}
		
		foreach(UILabelDynamic labelStars in labelLeaderboardStars)
		{
			labelStars.gameObject.SetActive(false);
		}
		
		foreach(UILabelDynamic labelMoney in labelLeaderboardMoney)
		{
			labelMoney.gameObject.SetActive(false);
		}
		
		foreach(UITextureDynamic licenseIcon in licenseImages)
		{
			// License icons are shrunk to near-zero scale as well as deactivated. Later code
			// reactivates them and sends Reset and Play, so whatever answers those messages starts
			// from this tiny scale, not the authored size.
			licenseIcon.gameObject.transform.localScale = new Vector3(0.001f,0.001f,0.001f);
			licenseIcon.gameObject.SetActive(false);
		}
		
		foreach(GameObject mult in multiImages)
		{
			mult.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);	
			mult.SetActive(false);
		}

		
		// The black-points board and the no-license icon get the same shrink-and-hide treatment.
		// Each is optional and checked before use.
		if(labelBlackPoints)
		{
			labelBlackPoints.transform.localScale =  new Vector3(0.001f, 0.001f, 0.001f);
		}
		
		if(labelBlackPointsText)
		{
			labelBlackPointsText.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}
		
		if(textureBlackPoints)
		{
			textureBlackPoints.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}
		if(nolicenseImage)
		{
			nolicenseImage.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}
		
		if(labelBlackPoints)
		{
			labelBlackPoints.gameObject.SetActive(false);
		}
		
		if(textureBlackPoints)
		{
			textureBlackPoints.gameObject.SetActive(false);
		}
		
		if(labelBlackPointsText)
		{
			labelBlackPointsText.gameObject.SetActive(false);
		}

		if(nolicenseImage)
		{
			nolicenseImage.gameObject.SetActive(false);
		}
		
		// The in-race HUD, navigator, minimap and open dialogs are hidden by name. GameObject.Find
		// only returns active objects, so anything already hidden is simply not found and skipped.
		GameObject goGUI = GameObject.Find("GUI");
		if (goGUI != null)
		{
			goGUI.SetActive(false);
		}
		
		GameObject map = GameObject.Find("NavigatorGUI");
		if(map!=null)
			map.SetActive(false);
		
		GameObject miniMap = GameObject.Find("miniMap");
		if(miniMap!=null)
			miniMap.SetActive(false);
		
		GameObject submitDlg = GameObject.Find("SubmitDlg");
		if(submitDlg!=null)
			submitDlg.SetActive(false);	
		
		GameObject logoutConfirm = GameObject.Find("LogoutConfirm");
		if(logoutConfirm!=null)
			logoutConfirm.SetActive(false);
		
		GameObject messageDlg = GameObject.Find("MessageDlg");
		if(messageDlg!=null)
			messageDlg.SetActive(false);	
						
		string raceStatus = PlayerPrefsWrapper.GetString("RaceStatus");
		
		/// game mode
		selectedGameMode = PlayerPrefsWrapper.GetString("selected_gameMode", "quickrace").ToLower();
		// A network client or server overrides the saved mode string. A networked race therefore
		// always takes the multiplayer branch below, whatever was stored.
		if(Network.isClient || Network.isServer)
		{
			selectedGameMode = "multiplayer";
		}
		string selectedGameType = PlayerPrefsWrapper.GetString("selected_gameType", "lap").ToLower();
		int finalScore = PlayerPrefsWrapper.GetInt("FinalRaceScore");
		
		// Inspector-assigned references are kept. Only missing ones are filled with the first
		// instance of that type in the scene.
		if(racingSystem == null)
		{
			racingSystem = (RacingSystem)FindObjectOfType(typeof(RacingSystem));
		}
		
		if(carMain == null)
		{
			carMain = (CarMain)FindObjectOfType(typeof(CarMain));
		}
		
		// carControl is taken from CarMain's selected car, and only when CarMain was found.
		if(carControl == null && carMain != null)
		{
			carControl = carMain.getSelectedCar();
		}
		
		// finishOrder stays 0 when there is no RacingSystem. In that case the results block below
		// is skipped anyway, because it also requires racingSystem.
		int finishOrder = 0;
		
		if(racingSystem != null)
		{
			// The player's car is racingSystem.carObject. Its CheckPointChecker.order is the
			// zero-based finishing place used throughout this method.
			CheckPointChecker checker = racingSystem.carObject.GetComponent<CheckPointChecker>();
			finishOrder = checker.order;
		}
		
		if(selectedGameMode.ToLower() == "multiplayer")
		{
			careerPanel.gameObject.SetActive(false);
			quickracePanel.gameObject.SetActive(false);
			
			if(Network.isClient)
			{
				clientPanel.gameObject.SetActive(true);
				serverPanel.gameObject.SetActive(false);
			}
			else if(Network.isServer)
			{
				clientPanel.gameObject.SetActive(false);
				serverPanel.gameObject.SetActive(true);
			}
			else
			{
				Debug.LogError("selectedGameMode is multiplayer and game is not server or client");
			}
			
			// Multiplayer rewards come from NetworkLobby under the quick-race key names. Both xp
			// and earnedXP read "quickXP".
			currentGame = new GameInfo();
			currentGame.gameID = selectedGameMode;
			currentGame.gameType = selectedGameType;
			currentGame.xp = NetworkLobby.GetInt("quickXP", 0);
			currentGame.money = NetworkLobby.GetInt("quickMoney", 0);
			currentGame.earnedXP = NetworkLobby.GetInt("quickXP", 0);
			currentGame.earnedStar = NetworkLobby.GetInt("quickStar", 0);
			
			// The XP texture and the champion button are hidden in both multiplayer and quick
			// race.
			textureXP.gameObject.SetActive(false);
			championButton.SetActive(false);
			
		}
		else if(selectedGameMode.ToLower() == "quickrace")
		{
			careerPanel.gameObject.SetActive(false);
			serverPanel.gameObject.SetActive(false);
			clientPanel.gameObject.SetActive(false);
			quickracePanel.gameObject.SetActive(true);
			
			// Quick-race rewards come from saved prefs. For the practice type every reward is
			// zeroed, so the star, money and XP formulas later all yield 0.
			currentGame = new GameInfo();
			currentGame.gameID = selectedGameMode;
			currentGame.gameType = selectedGameType;
			currentGame.xp = PlayerPrefsWrapper.GetInt("quickXP", 0);
			currentGame.money = PlayerPrefsWrapper.GetInt("quickMoney", 0);
			currentGame.earnedXP = PlayerPrefsWrapper.GetInt("quickXP", 0);
			currentGame.earnedStar = PlayerPrefsWrapper.GetInt("quickStar", 0);
			
			if(currentGame.gameType.ToLower() == "practice")
			{
				currentGame.xp = 0;
				currentGame.money = 0;
				currentGame.earnedXP = 0;
				currentGame.earnedStar = 0;
			}
			
			textureXP.gameObject.SetActive(false);
			championButton.SetActive(false);
		}
		else if(selectedGameMode.ToLower() == "career")
		{
			serverPanel.gameObject.SetActive(false);
			clientPanel.gameObject.SetActive(false);
			quickracePanel.gameObject.SetActive(false);
			careerPanel.gameObject.SetActive(true);
			
			// The current event is looked up by ID, ignoring case. If none matches, currentGame
			// stays null: no progress is saved, and no prize or stars are counted or shown.
			GameInfoData gameInfoData = (GameInfoData)Resources.Load("eventsList", typeof(GameInfoData));
			GameInfo[] gameList = gameInfoData.gameList;
			
			// "Event 0" is used when no EventID has been saved. The comparison below lowercases
			// both sides, so "event 0" would also match.
			string selectedEventId = PlayerPrefsWrapper.GetString("EventID","Event 0");

			
			// The first matching entry wins, and the loop stops there.
			foreach(GameInfo game in gameList)
			{
				if(game.gameID.ToLower() == selectedEventId.ToLower())
				{
					currentGame = game;
					break;
				}
			}
			
			// Only career shows the XP texture. The champion button is left in whatever state the
			// scene has.
			textureXP.gameObject.SetActive(true);
		}
		
		/// display leader-board
		if(racingSystem != null && racingSystem.raceFinished)
		{
			/// leader-board
			labelPosition.TextKey = (finishOrder+1).ToString();
			// finishOrder is the zero-based finishing order: 0 is 1st. Places 1 to 3 reset the
			// loss streak and extend the win streak; any other place does the reverse.
			if(finishOrder == 0)
			{
				// The suffix joins the number already written to labelPosition, so order 0 shows
				// "1" plus "st". Each podium branch also plays this object's AudioSource.
				labelPositionTextA.TextKey = "st";
				audio.Play();
				PlayerPrefsWrapper.SetInt("LostCount", 0);
				int wincount = PlayerPrefsWrapper.GetInt("WinCount", 0);
				wincount ++;
				PlayerPrefsWrapper.SetInt("WinCount", wincount);
				
				if(currentGame != null)
				{
					// DialogID, PostScene and LostScene all get the same scene name. It is
					// postScene for any podium place and lostScene in the else branch.
					PlayerPrefsWrapper.SetString("DialogID", currentGame.postScene );
					PlayerPrefsWrapper.SetString("PostScene", currentGame.postScene );
					PlayerPrefsWrapper.SetString("LostScene", currentGame.postScene );
				}
			}
			else if(finishOrder == 1)
			{
				labelPositionTextA.TextKey = "nd";
				audio.Play();
				PlayerPrefsWrapper.SetInt("LostCount", 0);
				int wincount = PlayerPrefsWrapper.GetInt("WinCount", 0);
				wincount ++;
				PlayerPrefsWrapper.SetInt("WinCount", wincount);
				
				if(currentGame != null)
				{
					PlayerPrefsWrapper.SetString("DialogID", currentGame.postScene );
					PlayerPrefsWrapper.SetString("PostScene", currentGame.postScene );
					PlayerPrefsWrapper.SetString("LostScene", currentGame.postScene );
				}
			}
			else if(finishOrder == 2)
			{
				labelPositionTextA.TextKey = "rd";
				audio.Play();
				PlayerPrefsWrapper.SetInt("LostCount", 0);
				int wincount = PlayerPrefsWrapper.GetInt("WinCount", 0);
				wincount ++;
				PlayerPrefsWrapper.SetInt("WinCount", wincount);
				if(currentGame != null)
				{
					PlayerPrefsWrapper.SetString("DialogID", currentGame.postScene );
					PlayerPrefsWrapper.SetString("PostScene", currentGame.postScene );
					PlayerPrefsWrapper.SetString("LostScene", currentGame.postScene );
				}
			}
			else
			{
				// The else branch covers every finishing place from 4th onwards, that is, order 3
				// and higher.
				labelPositionTextA.TextKey = "th";
				PlayerPrefsWrapper.SetInt("WinCount", 0);
				int lostcount = PlayerPrefsWrapper.GetInt("LostCount", 0);
				lostcount ++;
				PlayerPrefsWrapper.SetInt("LostCount", lostcount);
				if(currentGame != null)
				{
					PlayerPrefsWrapper.SetString("DialogID", currentGame.lostScene );
					PlayerPrefsWrapper.SetString("PostScene", currentGame.lostScene );
					PlayerPrefsWrapper.SetString("LostScene", currentGame.lostScene );
				}
			}
			
			// The streak is read back after being updated above. With LostCount at 5 or more, A15
			// is reported. Any positive XP returned is added to the saved TotalXP. The same
			// add-to-TotalXP step follows each achievement call in this method.
			int LostCount = PlayerPrefsWrapper.GetInt("LostCount", 0);
			if (LostCount >= 5)
			{
				int nAchievementXP = AchievementsManager.Instance.AchievementCompleted("A15");
				if (nAchievementXP > 0)
				{
					int nTotalXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
					int nXp = nAchievementXP + nTotalXP;
					PlayerPrefsWrapper.SetInt("TotalXP", nXp);
				}
			}
			
			// With a win streak of 5 or more, A16 and A53 are reported. Because 5 also passes the
			// test of 3 below, such a streak reports A52 as well.
			int WinCount = PlayerPrefsWrapper.GetInt("WinCount", 0);
			if (WinCount >= 5)
			{
				int nAchievementXP = AchievementsManager.Instance.AchievementCompleted("A16");
				if (nAchievementXP > 0)
				{
					int nTotalXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
					int nXp = nAchievementXP + nTotalXP;
					PlayerPrefsWrapper.SetInt("TotalXP", nXp);
				}
				// also achievenment A53
				nAchievementXP = AchievementsManager.Instance.AchievementCompleted("A53");
				if (nAchievementXP > 0)
				{
					int nTotalXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
					int nXp = nAchievementXP + nTotalXP;
					PlayerPrefsWrapper.SetInt("TotalXP", nXp);
				}
			}
			// Also WinCount >= 3 for A52
			if (WinCount >= 3)
			{
				int nAchievementXP = AchievementsManager.Instance.AchievementCompleted("A52");
				if (nAchievementXP > 0)
				{
					int nTotalXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
					int nXp = nAchievementXP + nTotalXP;
					PlayerPrefsWrapper.SetInt("TotalXP", nXp);
				}
			}
			
			/// update score
			int raceScore = 3 - finishOrder;
			// raceScore above is 3 for 1st, 2 for 2nd and 1 for 3rd. It is 0 for 4th and negative
			// after that. raceStar and earnedMoney stay 0 unless a reward branch below sets them.
			int raceStar = 0;
			int earnedMoney = 0;
			
			/// xp information
			XPInfoData xpInfoData = (XPInfoData)Resources.Load("xpInfoList", typeof(XPInfoData));
			// The level loop below stops at the first threshold not reached. It therefore relies
			// on xpInfoList being ordered by rising xp.
			XPInfo[] xpInfoList = xpInfoData.xpInfoList;
			// earnedXP is divided by the place divisor. With earnedXP 100: 1st gives 100, 2nd
			// gives (int)(100/1.25)=80, 3rd 50, 4th 25, 5th 10, 6th 5. Places past 6th keep 1.0,
			// but only places 1 to 3 are paid XP below.
			float placeXPDivisor = 1.0f;
			
			
			if(finishOrder == 0)
			{
				placeXPDivisor = 1.0f;
			}
			else if(finishOrder == 1)
			{
				placeXPDivisor = 1.25f;
			}
			else if(finishOrder == 2)
			{
				placeXPDivisor = 2.0f;
			}
			else if(finishOrder == 3)
			{
				placeXPDivisor = 4.0f;
			}
			else if(finishOrder == 4)
			{
				placeXPDivisor = 10.0f;
			}
			else if(finishOrder == 5)
			{
				placeXPDivisor = 20.0f;
			}
			
			if(currentGame != null)
			{
				// for career mode - update player position, money, xp and all
				// for quick-race mode - update player position, money and xp for both practice and race
				if(selectedGameMode.ToLower() == "career")
				{
					// Career pays only for a podium place. The event status is set to 1 either
					// way. Rewards are paid only when raceScore beats the stored best rating, so
					// repeating an event at the same or a worse place pays nothing and leaves
					// prizeCredited false.
					if(finishOrder >= 0 && finishOrder <= 2)
					{
						PlayerPrefsWrapper.SetInt(currentGame.gameID + "_Status", 1);
						int gameStatus = PlayerPrefsWrapper.GetInt(currentGame.gameID + "_Status");
						int gameRating = PlayerPrefsWrapper.GetInt(currentGame.gameID + "_Rating", 0);
						if(raceScore > gameRating)
						{
							PlayerPrefsWrapper.SetInt(currentGame.gameID + "_Rating", raceScore);
							
							// Brave points use integer division. With earnedStar 10, 2nd place
							// adds (10/3)*2 = 6.
							int braveScore = PlayerPrefsWrapper.GetInt("Brave_Points");
							int levelScore = (currentGame.earnedStar / 3) * raceScore;
							PlayerPrefsWrapper.SetInt("Brave_Points", levelScore + braveScore);
							
							/// earn star money
							
							int star = PlayerPrefsWrapper.GetInt("Star", 0);
							// Stars are split by place. With earnedStar 10: 1st gets 10, 2nd gets
							// 10-3 = 7, and 3rd gets 10-6 = 4.
							if(finishOrder == 0)
							{
								raceStar = currentGame.earnedStar;
							}
							else if(finishOrder == 1)
							{
								raceStar = currentGame.earnedStar - currentGame.earnedStar / 3;	
							}
							else if(finishOrder == 2)
							{
								raceStar = currentGame.earnedStar - 2 * (currentGame.earnedStar / 3);	
							}
							
							PlayerPrefsWrapper.SetInt("Star", star + raceStar);
							
							
							// The prize is divided by the place number, so 900 pays 900, 450 or
							// 300. earnedMoney holds the new balance, not the prize alone.
							int money = PlayerPrefsWrapper.GetInt("Money", 0);
							earnedMoney = money + currentGame.money / (finishOrder+1);
							PlayerPrefsWrapper.SetInt("Money", earnedMoney);
							// Marks the base prize as paid. This lets updateMoney add only the
							// multiplier's extra on top.
							prizeCredited = true;
							
							// The level becomes the highest entry whose xp threshold the new total
							// reaches. A total below the first threshold gives level 0.
							int totalXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
							int earnedXP = (int)(currentGame.earnedXP / placeXPDivisor) + totalXP;
							PlayerPrefsWrapper.SetInt("TotalXP", earnedXP);
							
							int lastLevel = 0;
							foreach(XPInfo xpInfo in xpInfoList)
							{
								if(earnedXP >= xpInfo.xp)
								{
									lastLevel = xpInfo.level;
								}
								else
								{
									break;
								}
							}
							PlayerPrefsWrapper.SetInt("XP", lastLevel);
						}
						/// update events number
						int uiEvents = PlayerPrefsWrapper.GetInt("S8", 0);
						StatisticsManager.Instance.UpdateStatistic("S8", uiEvents + 1);
					}
					else
					{
						/// update events number
						int uiEvents = PlayerPrefsWrapper.GetInt("S9", 0);
						StatisticsManager.Instance.UpdateStatistic("S9", uiEvents + 1);
					}
					// Career writes are saved whether or not a reward was paid.
					PlayerPrefsWrapper.Save();
				}
				else if(selectedGameMode.ToLower() == "multiplayer" || selectedGameMode.ToLower() == "quickrace")
				{
					// both game mode basically has same updates
					if(finishOrder >= 0 && finishOrder <= 2)
					{
						// Multiplayer and quick race use the same star, money, XP and level
						// formulas as career, but without the rating check. Every podium finish of
						// a non-practice race pays out and sets prizeCredited.
						if(currentGame.gameType.ToLower() != "practice")
						{
							//money
							int star = PlayerPrefsWrapper.GetInt("Star", 0);
							if(finishOrder == 0)
							{
								raceStar = currentGame.earnedStar;
							}
							else if(finishOrder == 1)
							{
								raceStar = currentGame.earnedStar - currentGame.earnedStar / 3;	
							}
							else if(finishOrder == 2)
							{
								raceStar = currentGame.earnedStar - 2 * (currentGame.earnedStar / 3);	
							}
							
							PlayerPrefsWrapper.SetInt("Star", star + raceStar);
							
							
							int money = PlayerPrefsWrapper.GetInt("Money", 0);
							earnedMoney = money + currentGame.money / (finishOrder+1);
							PlayerPrefsWrapper.SetInt("Money", earnedMoney);
							prizeCredited = true;
							
							int totalXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
							int earnedXP = (int)(currentGame.earnedXP / placeXPDivisor) + totalXP;
							PlayerPrefsWrapper.SetInt("TotalXP", earnedXP);
							
							int lastLevel = 0;
							foreach(XPInfo xpInfo in xpInfoList)
							{
								if(earnedXP >= xpInfo.xp)
								{
									lastLevel = xpInfo.level;
								}
								else
								{
									break;
								}
							}
							PlayerPrefsWrapper.SetInt("XP", lastLevel);
							PlayerPrefsWrapper.Save();
						}
					}
				}
				
				// set level rating
				if (raceScore > 0)
				{
				}
				
				// updateRow divides this amount by each car's place to show row prizes. When
				// currentGame is null, it keeps its inspector value.
				currentGameMoney = currentGame.money;
			}
			
			/// update statistic
			int wrongWayCount = PlayerPrefsWrapper.GetInt("wrongwayCount");
			int crashFineCount = PlayerPrefsWrapper.GetInt("crashFinesCount");
			int outOfTrackCount = PlayerPrefsWrapper.GetInt("outOfTrackCount");
			// Each fine label shows its count from prefs, and only when that label is assigned.
			if(labelFineWrongWay)
			{
				labelFineWrongWay.TextKey = wrongWayCount.ToString();
			}
			if(labelFineCrash)
			{
				labelFineCrash.TextKey = crashFineCount.ToString();
			}
			if(labelFineOutOfTrack)
			{
				labelFineOutOfTrack.TextKey = outOfTrackCount.ToString();
			}
			
			// The three fine counts are summed into S6. For example, 2 wrong-way, 1 crash and 0
			// off-track add 3.
			int totalFineCount = wrongWayCount + crashFineCount + outOfTrackCount;
			int penaltyNumber = PlayerPrefsWrapper.GetInt("S6");
			StatisticsManager.Instance.UpdateStatistic("S6", penaltyNumber + totalFineCount);
			
			// Although the player's car is passed in, UpdateLeaderboardFor redraws the row of
			// every finished car.
			UpdateLeaderboardFor(carControl.gameObject);
			
			string gameType = PlayerPrefsWrapper.GetString("selected_gameType","lap");
			string track = PlayerPrefsWrapper.GetString("selected_track", "Desert");
			
			string playerName = PlayerPrefsWrapper.GetString("playerName","Player");
			string difficulty = PlayerPrefsWrapper.GetString("difficulty","easy");
			
			string missionLevelName = Application.loadedLevelName+"_"+gameType+"_"+difficulty;
			
			// The podium-only achievement and statistics follow. S11 grows by the full
			// currentGame.money, not the prize divided by place.
			if(finishOrder >= 0 && finishOrder <= 2)
			{
				
				/// achievements
				int nAchievementXP = AchievementsManager.Instance.AchievementCompleted("A1");	
				if (nAchievementXP > 0)
				{
					int nTotalXP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
					int nXp = nAchievementXP + nTotalXP;
					PlayerPrefsWrapper.SetInt("TotalXP", nXp);
				}

				// Total Prize Money S11
				int totalMoneyEarned = PlayerPrefsWrapper.GetInt("S11", 0);
				if(currentGame != null)
					StatisticsManager.Instance.UpdateStatistic("S11", totalMoneyEarned + currentGame.money);

				int racesWon = PlayerPrefsWrapper.GetInt("S1", 0);
				StatisticsManager.Instance.UpdateStatistic("S1", racesWon + 1);
			}
			
			// TotalXP is read after every achievement bonus above, so HighScore, S19 and the
			// posted score include them. HighScore only ever rises.
			int totalxp = PlayerPrefsWrapper.GetInt("TotalXP", 0);
			int highScore = PlayerPrefsWrapper.GetInt("HighScore", 0);
			
			if (totalxp > highScore)
				PlayerPrefsWrapper.SetInt("HighScore",totalxp);
			
			// Highest Score now
			StatisticsManager.Instance.UpdateStatistic("S19", totalxp);
			
			// Post the high score
			PRMGR.Instance.PushProfileScore(PlayerPrefsWrapper.GetCurrentProfileIndex(), string.Empty, totalxp);
			
			// achievement count
			StatisticsManager.Instance.UpdateStatistic("S4", AchievementsManager.Instance.AchievementCompletedCount());
			
			PlayerPrefsWrapper.Save();
		}
		
		// The coroutine starts whether or not the race finished.
		StartCoroutine ("Initialize");
	}
	
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	private IEnumerator Initialize()
	{
		// "Show Dialog" fires one second after Start. The profile sync is scheduled two seconds
		// after that.
		yield return new WaitForSeconds(1.0f);
		
		if(thisFsm)
		{
			thisFsm.Fsm.Event("Show Dialog");
		}
		
		Invoke("DoProfileSyncOnFinished", 2.0f);
	}
	
	/// <summary>
	/// when race is over this is called
	/// </summary>
	private void DoProfileSyncOnFinished( )
	{
		if ((Manager.Instance != null) && (!Manager.Instance.Release)) 
		{
			Debug.Log ("RaceResults prepare sync");
		}
		
		// Pending info is pushed first. Then the ProfileManager is pointed at the current profile
		// and both of its callback lists are cleared, so the sync runs with no success or failure
		// commands attached.
		EventTriggerAppEngine.PushInfo();		
		
		ProfileManager Mgr = FindObjectOfType(typeof (ProfileManager)) as ProfileManager;
		Mgr.ProfileViewIndex = PlayerPrefsWrapper.GetCurrentProfileIndex();
		Mgr.OnSyncSucceedCommand.Clear();
		Mgr.OnSyncFaildCommand.Clear();
		Mgr.DoProfileSync();
		
		if ((Manager.Instance != null) && (!Manager.Instance.Release)) 
		{
			Debug.Log ("RaceResults finish start");
		}
	}
	
	/// <summary>
	/// Stops the fly by call.
	/// </summary>
	public void StopFlyByCall()
	{
	}
	
	/// <summary>
	/// Hides and resets the board exactly as Start does, then redraws the leaderboard. The flag is
	/// set first, so updateMoney skips the bonus credit, including in the player's license check,
	/// which runs 1.5 seconds later.
	/// </summary>
	public void ShowRaceResult()
	{
		cameBackFromChampionship = true;
		
		if ((Manager.Instance != null) && (!Manager.Instance.Release)) 
		{
			Debug.Log ("Showing Race Result... ");
		}
		
		foreach(UILabelDynamic labelPos in labelLeaderboardPos)
		{
			labelPos.gameObject.SetActive(false);
		}
		
		foreach(UILabelDynamic labelDriver in labelLeaderboardDriver)
		{
			labelDriver.gameObject.SetActive(false);
		}
		
		foreach(UILabelDynamic labelStars in labelLeaderboardStars)
		{
			labelStars.gameObject.SetActive(false);
		}
		
		foreach(UILabelDynamic labelMoney in labelLeaderboardMoney)
		{
			labelMoney.gameObject.SetActive(false);
		}
		
		foreach(UITextureDynamic licenseIcon in licenseImages)
		{
			licenseIcon.gameObject.transform.localScale = new Vector3(0.001f,0.001f,0.001f);
			licenseIcon.gameObject.SetActive(false);
		}
		
		foreach(GameObject mult in multiImages)
		{
			mult.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);	
			mult.SetActive(false);
		}
		
		
		if(labelBlackPoints)
		{
			labelBlackPoints.transform.localScale =  new Vector3(0.001f, 0.001f, 0.001f);
		}
		
		if(labelBlackPointsText)
		{
			labelBlackPointsText.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}
		
		if(textureBlackPoints)
		{
			textureBlackPoints.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}
		if(nolicenseImage)
		{
			nolicenseImage.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}
		
		if(labelBlackPoints)
		{
			labelBlackPoints.gameObject.SetActive(false);
		}
		
		if(textureBlackPoints)
		{
			textureBlackPoints.gameObject.SetActive(false);
		}
		
		if(labelBlackPointsText)
		{
			labelBlackPointsText.gameObject.SetActive(false);
		}
		
		if(nolicenseImage)
		{
			nolicenseImage.gameObject.SetActive(false);
		}
		
		UpdateLeaderboardFor(carControl.gameObject);
	}
	
	/// <summary>
	/// Updates the leaderboard row
	/// </summary>
	public void UpdateLeaderboardFor(GameObject newCar)
	{
		// Same lazy lookups as Start. Here carControl is read from carMain without checking
		// carMain first.
		if(racingSystem == null)
		{
			racingSystem = (RacingSystem)FindObjectOfType(typeof(RacingSystem));
		}
		
		if(carMain == null)
		{
			carMain = (CarMain)FindObjectOfType(typeof(CarMain));
		}
		
		if(carControl == null)
		{
			carControl = carMain.getSelectedCar();
		}
		
		if(racingSystem != null)
		{
			if ((Manager.Instance != null) && (!Manager.Instance.Release)) 
			{
				Debug.Log("Racing system found.");
			}
			
			// Rows are drawn only when newCar itself has finished, meaning its order is an index
			// inside finishedCars. With 3 finished cars, order 2 draws the board and order 3 draws
			// nothing.
			if(newCar == null)
				return;
			CheckPointChecker checker = newCar.GetComponent<CheckPointChecker>();
			
			int order = checker.order;
			
			if(order < racingSystem.finishedCars.Count && newCar!=null)
			{
				// Every finished car's row is redrawn on each call, not just newCar's. Entries
				// with a null record or object are skipped.
				for(int index = 0; index < racingSystem.finishedCars.Count; index++)
				{	
					if(racingSystem.finishedCars[index] != null && racingSystem.finishedCars[index].obj != null)
					{
						updateRow(racingSystem.finishedCars[index].obj);
						
						// License and money handling happens only outside multiplayer. The
						// player's car is checked through a 1.5-second coroutine, while AI cars
						// are checked at once and paid only if their license is valid.
						if(!NetworkLobby.IsMultiplayer())
						{
							if(racingSystem.finishedCars[index].obj == carControl.gameObject)
							{
								StartCoroutine(checkLicenseForPlayer(racingSystem.finishedCars[index].obj));
							}
							else // display information for AI cars
							{	
								if(isLicenseValid(racingSystem.finishedCars[index].obj))
								{
									CheckPointChecker aiChecker = racingSystem.finishedCars[index].obj.GetComponent<CheckPointChecker>();
									updateMoney(racingSystem.finishedCars[index].obj, aiChecker.totalFines);
								}
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Updates the leader-board row.
	/// </summary>
	/// <param name='carObject'>
	/// Car object.
	/// </param>
	private void updateRow(GameObject carObject)
	{
		
		// order indexes every leaderboard array here. Each array therefore needs an entry for
		// every finishing place that can be drawn.
		CheckPointChecker checker = carObject.GetComponent<CheckPointChecker>();
		int order = checker.order;
		/// update position
		if(carObject == racingSystem.carObject)
		{
			// Only the player's car rewrites the large position label.
			labelPosition.TextKey = (order+1).ToString();
		}
		
		// Rows are white by default, and the player's row gets its own tint.
		Color fontColor = new Color(1,1,1,1);
		
		if(carObject == carControl.gameObject)
		{
			fontColor = new Color(0.9375f, 0.64453125f, 0.1015625f, 1);
		}
		
		/// earn star
		int raceScore = 3 - order;
		// Places past 3rd are clamped to a score of 0. Stars are score × (earnedStar/3), so
		// earnedStar 10 gives 9, 6, 3, then 0.
		if(raceScore <= 0)
		{
			raceScore = 0;
		}
		
		int raceStar = currentGame != null ? raceScore * (currentGame.earnedStar / 3) : 0;
		
		
		if(NetworkLobby.IsMultiplayer() == false)
		{
			// In career, AI drivers keep their own rating and points, keyed by their checker name
			// and event ID. Points are added only when the new score beats that driver's stored
			// rating.
			string selectedGameMode = PlayerPrefsWrapper.GetString("selected_gameMode", "quickrace").ToLower();
			/// save score and star if in championship mode
			if(selectedGameMode == "career" && carObject != carControl.gameObject && currentGame != null)
			{
				int raceRating = PlayerPrefsWrapper.GetInt(checker.playerName + "_" + currentGame.gameID + "_Rating", 0);
				if(raceScore > raceRating)
				{
					/// update race rating
					PlayerPrefsWrapper.SetInt(checker.playerName + "_" + currentGame.gameID + "_Rating", raceScore);
					
					/// update race rating star
					int raceStarAI = PlayerPrefsWrapper.GetInt(checker.playerName + "_Points", 0);
					PlayerPrefsWrapper.SetInt(checker.playerName + "_Points", raceStar + raceStarAI);
					PlayerPrefsWrapper.Save();
				}
			}
		}
		
		/// update money
		int racePosition = order + 1;
		// The row prize is currentGameMoney divided by place: 900 gives 900, 450, 300, then 225.
		// Only places 1 to 3 show it; others show 0.
		int raceMoney = currentGameMoney / racePosition;
		
		/// leader-board position
		labelLeaderboardPos[order].enabled = false;
		// Each label is disabled while its type, text and colour change and enabled afterwards. It
		// is re-enabled with all values already set.
		labelLeaderboardPos[order].type = UILabelDynamic.Type.None;
		labelLeaderboardPos[order].TextKey = (order + 1).ToString();
		labelLeaderboardPos[order].color = fontColor;
		labelLeaderboardPos[order].enabled = true;
		
		labelLeaderboardPos[order].gameObject.SetActive(true);
		
		/// leader-board driver
		labelLeaderboardDriver[order].enabled = false;
		
		if(!NetworkLobby.IsMultiplayer() )
		{

			string selectedGameMode = PlayerPrefsWrapper.GetString("selected_gameMode", "quickrace").ToLower();
			List<UILabelDynamic.FontsAtlas> fontAtlasList = new List<UILabelDynamic.FontsAtlas>();
			// In career, every name is a localization key with English and Arabic fonts. In quick
			// race, the player's own saved name is plain English text, and AI names are keys.
			// Other modes use plain text. In multiplayer, only language and text are set.
			if(selectedGameMode == "career")
			{
				labelLeaderboardDriver[order].type = UILabelDynamic.Type.Localization;
				
				UILabelDynamic.FontsAtlas enAtlas = new UILabelDynamic.FontsAtlas();
				enAtlas.language = LanguageCode.EN;
				enAtlas.font = "911_porscha_regular_50";
				fontAtlasList.Add(enAtlas);
								
				UILabelDynamic.FontsAtlas arAtlas = new UILabelDynamic.FontsAtlas();
				arAtlas.language = LanguageCode.AR;
				arAtlas.font = "kacst_font_82";
				fontAtlasList.Add(arAtlas);
				
				labelLeaderboardDriver[order].fonts = fontAtlasList.ToArray();
				
				labelLeaderboardDriver[order].TextKey = checker.playerName;
			}
			else if(selectedGameMode == "quickrace")
			{
				if(carObject == racingSystem.carObject)
				{
					labelLeaderboardDriver[order].type = UILabelDynamic.Type.None;
					labelLeaderboardDriver[order].language =LanguageCode.EN;
					
					UILabelDynamic.FontsAtlas enAtlas = new UILabelDynamic.FontsAtlas();
					enAtlas.language = LanguageCode.EN;
					enAtlas.font = "911_porscha_regular_50";
					fontAtlasList.Add(enAtlas);
					
					labelLeaderboardDriver[order].fonts = fontAtlasList.ToArray();	
					labelLeaderboardDriver[order].TextKey = PlayerPrefsWrapper.GetString("playerName","Player");
				}
				else
				{
					labelLeaderboardDriver[order].type = UILabelDynamic.Type.Localization;
					
					UILabelDynamic.FontsAtlas enAtlas = new UILabelDynamic.FontsAtlas();
					enAtlas.language = LanguageCode.EN;
					enAtlas.font = "911_porscha_regular_50";
					fontAtlasList.Add(enAtlas);
								
					UILabelDynamic.FontsAtlas arAtlas = new UILabelDynamic.FontsAtlas();
					arAtlas.language = LanguageCode.AR;
					arAtlas.font = "kacst_font_82";
					fontAtlasList.Add(arAtlas);
					
					labelLeaderboardDriver[order].fonts = fontAtlasList.ToArray();
					labelLeaderboardDriver[order].TextKey = checker.playerName;
				}
			}
			else
			{
				labelLeaderboardDriver[order].type = UILabelDynamic.Type.None;
				labelLeaderboardDriver[order].language = LanguageCode.EN;
				
				UILabelDynamic.FontsAtlas enAtlas = new UILabelDynamic.FontsAtlas();
				enAtlas.language = LanguageCode.EN;
				enAtlas.font = "911_porscha_regular_50";
				fontAtlasList.Add(enAtlas);

				labelLeaderboardDriver[order].fonts = fontAtlasList.ToArray();
				labelLeaderboardDriver[order].TextKey = checker.playerName;
			}
		
		}
		else
		{
			labelLeaderboardDriver[order].language = LanguageCode.EN;
			labelLeaderboardDriver[order].TextKey = checker.playerName;
		}
				
		labelLeaderboardDriver[order].color = fontColor;
		labelLeaderboardDriver[order].enabled = true;
		labelLeaderboardDriver[order].gameObject.SetActive(true);
		
		/// leader-board money
		labelLeaderboardMoney[order].enabled = false;
		labelLeaderboardMoney[order].type = UILabelDynamic.Type.None;
		labelLeaderboardMoney[order].color = fontColor ;
		
		
		// This value can be replaced by updateMoney, which writes the multiplied prize into the
		// same label.
		if(racePosition >= 1 && racePosition <= 3)
		{
				labelLeaderboardMoney[order].TextKey = raceMoney.ToString();
		}
		else
		{
			labelLeaderboardMoney[order].TextKey = 0.ToString();
		}
		
		labelLeaderboardMoney[order].enabled = true;
		labelLeaderboardMoney[order].gameObject.SetActive(true);
		
		// Stars are shown per row only outside multiplayer.
		if(NetworkLobby.IsMultiplayer()==false)
		{
			string selectedGameMode = PlayerPrefsWrapper.GetString("selected_gameMode", "quickrace").ToLower();
	
			/// leader-board stars
			labelLeaderboardStars[order].enabled = false;
			labelLeaderboardStars[order].type = UILabelDynamic.Type.None;
			labelLeaderboardStars[order].color = fontColor ;
			labelLeaderboardStars[order].TextKey = raceStar.ToString();
			labelLeaderboardStars[order].enabled = true;
			labelLeaderboardStars[order].gameObject.SetActive(true);
		}
		else
		{
			labelLeaderboardStars[order].gameObject.SetActive(false);
		}
		/// leader-board license
			licenseImages[order].gameObject.SetActive(true);
			// A license icon is shown for every drawn row, whatever that car's license state.
			// Reset then Play restarts its animation.
			licenseImages[order].SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
			licenseImages[order].SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Waits 1.5 seconds, then applies black points and the multiplied prize only if the player's
	/// license is valid. With an invalid license, updateMoney never runs, so no bonus is credited.
	/// </summary>
	private IEnumerator checkLicenseForPlayer(GameObject playerCar)
	{
			
		yield return new  WaitForSeconds(1.5f);
		
		if(isLicenseValid(playerCar)==true)
		{
		
			CheckPointChecker checker = playerCar.GetComponent<CheckPointChecker>();
			
			updateMoney(playerCar, checker.totalFines);	
		}
			
	}
	
	/// <summary>
	/// Check if user license i valid.
	/// </summary>
	/// <param name='playerCar'>
	/// Car object.
	/// </param>
	public bool isLicenseValid(GameObject playerCar)
	{
		// Only LicenseValid == 1 counts as valid. UI changes apply mainly to the player's car. For
		// an AI car, the only side effect is setting the icon file name when its license is valid.
		CheckPointChecker carChecker = playerCar.GetComponent<CheckPointChecker>();
		
		int licenseValid = carChecker.LicenseValid ;
		int licenseInvalid = carChecker.LicenseInvalid ;
		bool isValid = false ;
		
		/// if player leave the race, hide black points
		if(racingSystem.carObject == playerCar)
		{
			// The icon is hidden first, so the enable and Reset/Play at the end restart its
			// animation.
			nolicenseImage.transform.localScale = new Vector3(0.001f,0.001f,0.001f);
			nolicenseImage.gameObject.SetActive(false);
			nolicenseImage.enabled = false;	
		}
		
		/// if user has valid license
		if(licenseValid == 1) 
		{
			isValid = true;
			
			if(racingSystem.carObject == playerCar)
			{
				// A valid license clears the saved invalid flag for the player.
				PlayerPrefsWrapper.SetInt(LicenseInvalidKey, 0);
			}
			
			if(nolicenseImage)
			{
				nolicenseImage.File = "LicenseIcon";
			}

			if(racingSystem.carObject == playerCar)
			{
				/// will display the black point boards now.
				
				if(labelBlackPoints)
				{
					labelBlackPoints.gameObject.SetActive(true);
				}
				if(textureBlackPoints)
				{
					textureBlackPoints.gameObject.SetActive(true);
				}
				if(labelBlackPointsText)
				{
					labelBlackPointsText.gameObject.SetActive(true);
				}
				
				if(labelBlackPoints)
				{
					labelBlackPoints.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
					labelBlackPoints.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
				}
				if(textureBlackPoints)
				{
					textureBlackPoints.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
					textureBlackPoints.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
				}
				if(labelBlackPointsText)
				{
					labelBlackPointsText.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
					labelBlackPointsText.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
				}
			}
			
		}
		else
		{	
			/// verify user has been revoked license and currently display no license
			/// until he complete an event if so.
			if(racingSystem.carObject == playerCar)
			{
				if(nolicenseImage)
				{
					// With no valid license, the player sees the locked icon, and the black-points
					// board stays hidden.
					nolicenseImage.File = "LicenseIconLocked";
				}
				
				if(labelBlackPoints)
				{
					labelBlackPoints.gameObject.SetActive(false);
				}
				if(textureBlackPoints)
				{
					textureBlackPoints.gameObject.SetActive(false);
				}
				if(labelBlackPointsText)
				{
					labelBlackPointsText.gameObject.SetActive(false);
				}
			}	
		}
		
		/// display no license image
		if(racingSystem.carObject == playerCar)
		{
			// The license icon is shown in either case, using whichever file was set above.
			if(nolicenseImage)
			{
				nolicenseImage.enabled = true;
				nolicenseImage.gameObject.SetActive(true);
				nolicenseImage.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
				nolicenseImage.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);	
			}
		}
		
		return isValid;
		
	}
	
	/// <summary>
	/// Updates AI and player money
	/// </summary>
	/// <param name='playerCar'>
	/// Car object.
	/// </param>
	/// <param name='violationCounts'>
	/// Violation counts.
	/// </param>
	private void updateMoney(GameObject playerCar, int violationCounts)
	{
		
		CheckPointChecker carChecker = playerCar.GetComponent<CheckPointChecker>();
		
		int raceRank = carChecker.order;
		int carBlackPoints = carChecker.blackPoints;

		if(violationCounts > 0)
		{
			
    		// With the defaults, the divisor is 24/5 = 4 in integer math, so 9 fines add 2 black
    		// points and 3 fines add none. A clean race removes one point, never going below 0.
    		// The inner division needs finePerBlackPoint between 1 and maxBlackPoints.
    		int carFinePoints = violationCounts / (maxBlackPoints / finePerBlackPoint);
						
			if ((Manager.Instance != null) && (!Manager.Instance.Release)) 
			{
				Debug.Log("black points: " + carFinePoints);
			}
			
			carBlackPoints += carFinePoints;
		}
		else if (carBlackPoints > 0)
		{
			carBlackPoints --;
		}
		else
		{
			carBlackPoints = 0;
		}
		
		// Only the player's count is saved to prefs and shown on the board.
		if(racingSystem.carObject == playerCar)
		{	
			PlayerPrefsWrapper.SetInt(blackPointsKey, carBlackPoints);
			
			if(labelBlackPoints)
			{
				labelBlackPoints.enabled = false;
				labelBlackPoints.TextKey = carBlackPoints.ToString();
				labelBlackPoints.enabled = true;
			}
		}
		
		/// if black points reached a max allowed pointes - we just revoke a license
		if( carBlackPoints >= maxBlackPoints)
		{
			// Reaching maxBlackPoints revokes the license. The row's prize then keeps the
			// unmultiplied value updateRow wrote, and no bonus is credited.
			revokeLicense(playerCar);
		}
		else
		{
			/// leader-board money
			labelLeaderboardMoney[raceRank].enabled = false;
			labelLeaderboardMoney[raceRank].type = UILabelDynamic.Type.None;
			
			// The prize is recomputed from currentGame.money divided by place. Places 1 to 3 show
			// it times multiplerValue; for example, 450 × 2 shows 900.
			int moneyValue = currentGame != null ? currentGame.money / (raceRank+1) : 0;
			if(raceRank >= 0 && raceRank <= 2)
			{
				int money = moneyValue * multiplerValue;
				labelLeaderboardMoney[raceRank].TextKey = money.ToString();
			}
			else
			{
				labelLeaderboardMoney[raceRank].TextKey = "0";
			}
			
			labelLeaderboardMoney[raceRank].enabled = true;
			
			labelLeaderboardMoney[raceRank].gameObject.SetActive(true);
			
			// multiImages is indexed by place, so it needs an entry for every place that reaches
			// here.
			multiImages[raceRank].SetActive(true);
			multiImages[raceRank].SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
			multiImages[raceRank].SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
			
			// cameBackFromChampionship is set by ShowRaceResult, so repeated displays from there
			// never credit the bonus a second time. Like the prize shown, it is for the top three,
			// and only when Start credited the base prize (not on a repeated career event).
			if(racingSystem.carObject == playerCar && !cameBackFromChampionship && raceRank <= 2 && prizeCredited)
			{
				// Start already credited moneyValue, so only the extra is added. For 450 × 3, it
				// adds 900, for 1350 in total. A multiplerValue below 1 makes this amount
				// negative.
				int money = PlayerPrefsWrapper.GetInt("Money", 0);
				int earnedMoney = moneyValue * multiplerValue - moneyValue;
				PlayerPrefsWrapper.SetInt("Money", money + earnedMoney);
				
				PlayerPrefsWrapper.Save();
			}
		}
	}
	
	/// <summary>
	/// Revokes the license when player gets maximum allowed black points.
	/// </summary>
	public void revokeLicense(GameObject playerCar)
	{
		
		// The chained assignments set the checker's fields and copy the same values into locals:
		// invalid 1, valid 0, and black points 0.
		CheckPointChecker carChecker = playerCar.GetComponent<CheckPointChecker>();
		
		int carLicenseInvalid = carChecker.LicenseInvalid = 1;
		int carLicenseValid = carChecker.LicenseValid = 0;
		int blackPoint = carChecker.blackPoints = 0;
		
		// For the player, the cleared license state is saved, and every license icon in the scene
		// is refreshed.
		if(playerCar == racingSystem.carObject)
		{
			PlayerPrefsWrapper.SetInt(LicenseInvalidKey, carLicenseInvalid);
			PlayerPrefsWrapper.SetInt(LicenseValidKey, carLicenseValid);
			PlayerPrefsWrapper.SetInt(blackPointsKey, blackPoint);
			PlayerPrefsWrapper.Save();
			
			RefreshLicence();
		}
		
		/// log with Flurry and the app engine
		if (!isLicenseValid(playerCar))
		{
			Prime31.FlurryAnalytics.logEvent("Lost License");
			AppEngineUtility.logEvent("Lost License");
		}
	}

	/// <summary>
	/// Asks every LicenseIconCheck in the scene to update its image. FindObjectsOfType returns only
	/// active objects, so inactive icons are not updated here.
	/// </summary>
	public static void RefreshLicence()
	{
		LicenseIconCheck[] LicenseIcons = FindObjectsOfType(typeof (LicenseIconCheck)) as LicenseIconCheck[];
		
		foreach(LicenseIconCheck licIcon in LicenseIcons)
		{
			licIcon.UpdateLicenseImage();
		}
	}
}
