/*
 * Builds the "more games" list and the share, support and review actions of an about screen. Start
 * reads the GUI theme and resolution, then LoadLocally builds rows from JSON cached in
 * PlayerPrefs, or, when nothing is cached, starts GetGames to fetch the list from the server
 * stored under "MoreGamesUrl". Each released entry other than the current game gets a row under
 * parentOffset, reused by its index name or instantiated from gameGUIPrefab, showing its icon,
 * localized title and description, and an Install button carrying that index. GetGames downloads
 * icons one at a time through GetImage, which returns its result in the currentIcon field, and
 * caches each as a PNG with its size in PlayerPrefs. A click goes through a parental lock, which
 * disables every collider until OnSuccessGameClicked opens the game's link and enables them again.
 */
using UnityEngine;
using Prime31;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

public class UtilityManager : MonoBehaviour 
{
	
	// ar font and eng font
	public string ArFont = "kacst_font_82";
	public string EngFont = "911_porscha_regular_50";

	public GameObject Email;
	/// <summary>
	/// Hidden by EnableFeatures and shown again only on Android when an SMS composer is available.
	/// </summary>
	public GameObject SMS;
	public GameObject ErrorLabel;
	public GameObject CommingSoonLabel;
	/// <summary>
	/// Holds one row per shown game as children named by data index; its parent must contain a
	/// child named "View Camera".
	/// </summary>
	public GameObject parentOffset;
	public GameObject gameGUIPrefab;

	// local theoma info
	string theme = string.Empty;
	string resolution = string.Empty;

	/// <summary>
	/// Theme and resolution are read before LoadLocally because its font paths use them, and
	/// ErrorLabel is hidden first so that only a failed fetch in GetGames shows it.
	/// </summary>
	void Start ()
	{
		// get the theme from player prefs
		theme = PlayerPrefs.GetString( "gui_theme" ,"theme1" );
		resolution = PlayerPrefs.GetString("gui_theme_reselution", "HD");

		ErrorLabel.active = false;
		LoadLocally();
		EnableFeatures();
	}

	public void GetMoreGames () 
	{
		parentOffset.GetComponent<UITable>().Reposition();
		FlurryAnalytics.logEvent("About-MoreGames");
	}
	
	/// <summary>
	/// Coroutine run only when no list is cached; on success the raw JSON is stored under
	/// "more_games_data" so the next LoadLocally builds from it without the network.
	/// </summary>
	public IEnumerator GetGames()
	{
		string ServerUrl = PlayerPrefsWrapper.GetString("MoreGamesUrl");
		
		WWW www = new WWW(ServerUrl + "/more_games/getmoregames");
		
		if(Manager.Instance != null)
			if(!Manager.Instance.Release)
				Debug.Log("URL : " + www.url);

		// Suspends until the request finishes; the loading overlay is shown only after a
		// successful response.
		yield return www;
		if(string.IsNullOrEmpty(www.error))
		{
			if(Manager.Instance != null)
				if(!Manager.Instance.Release)
					Debug.Log(www.text);
			
			// show the loading gui
			Manager m = FindObjectOfType<Manager>();
			if(m)
			{
				m.ShowLoading("Get Games", false, false, false);
			}
			
			// save the games
			PlayerPrefs.SetString("more_games_data" , www.text);
			
			// intialize an instance of parse json
			reader = JsonMapper.ToObject<MoreGames>(www.text);
			
			// get current game key
			string currentGameKey = PlayerPrefsWrapper.GetString("ApplicationKey");
			
			// loop for the count of the games
			for(int i = 0; i < reader.data.Count; i++)
			{
				// if this game is current game to be installed
				if(currentGameKey.ToLower()==reader.data[i].eng_title.ToLower() || reader.data[i].is_released=="0")
					continue;
				// The label is hidden as soon as one entry passes the filter, so it stays visible
				// when the list is empty or every entry is skipped.
				if(CommingSoonLabel.active)
					CommingSoonLabel.SetActiveRecursively( false );
				
				// download the image
				yield return StartCoroutine(GetImage(reader.data[i].id.ToString()));
				// currentIcon is read right after GetImage finishes; GetImage resets it to null
				// first, so a failed download gives null rather than the previous game's icon.
				Texture2D icon = currentIcon;
				reader.data[i].icon = icon;
				
				// if the image downloaded
				if(icon!=null)
				{
					// write the image
					Byte[] byteArray = icon.EncodeToPNG();
					// The file is named by the English title, e.g. a title "Puzzle" gives
					// persistentDataPath + "/Puzzle.png"; RetrieveTexture rebuilds the same path
					// from the same title.
					string pathToImage = Application.persistentDataPath + "/" + reader.data[i].eng_title + ".png";
					// A title whose path resolves outside the persistent data folder, e.g. one
					// containing "../", skips the write and the size keys.
					if(IsInsidePersistentData(pathToImage))
					{
						if(File.Exists(pathToImage))
						{
							File.Delete( pathToImage );
						}
						
						// save the file
						File.WriteAllBytes( pathToImage , byteArray );
						
						// Width and height are stored under the title plus "_w" and "_h" so
						// RetrieveTexture can size the texture; they are written to disk by
						// PlayerPrefs.Save after the loop.
						PlayerPrefs.SetInt(reader.data[i].eng_title + "_w" , icon.width );
						PlayerPrefs.SetInt(reader.data[i].eng_title + "_h" , icon.height );
					}
				}
			
				// find the child 
				GameObject g = utiles.findChildByName(parentOffset , i.ToString());
				
				// if this gui doese not exist
				if(g==null)
				{
					// craete a new game gui
					g = (GameObject)Instantiate( gameGUIPrefab );
				}
			
				// set the name of the game
				g.name = i.ToString();
				// Parenting the row under parentOffset lets findChildByName reuse it on a later
				// build; the UITable reposition then replaces the zero local position with a
				// laid-out one.
				g.transform.parent 			  = parentOffset.transform;
				g.transform.localScale  	  = new Vector3 (1.2f , 1.2f , 1.2f);
				g.transform.localPosition 	  = Vector3.zero;
				
				// link to the scrollview
				UIDragCamera dragCamera = g.GetComponent<UIDragCamera>();
				// Linking the row's UIDragCamera to the view camera lets a drag that starts on a
				// row scroll the list.
				GameObject vc = utiles.findChildByName(parentOffset.transform.parent.gameObject , "View Camera");
				UIDraggableCamera viewCamera = vc.GetComponent<UIDraggableCamera>();
				dragCamera.draggableCamera = viewCamera;
				
				// image gui
				GameObject img = utiles.findChildByName(g , "image");
				
				// set the texture for this material
				img.GetComponent<UITexture>().material = new Material(img.GetComponent<UITexture>().material);
				img.GetComponent<UITexture>().material.mainTexture = icon;
				
				// if this enlgish language
				if(Language.CurrentLanguage()==LanguageCode.EN)
				{
					UIFont f = (UIFont)Resources.Load( theme + "/" + resolution + "/" + EngFont , typeof(UIFont));
					// When the font is not found the labels keep the prefab font; the text is
					// still set.
					if(f!=null)
					{
						utiles.findChildByName(g , "Label - Title"		).GetComponent<UILabel>().font = f;
						utiles.findChildByName(g , "Label - Value"		).GetComponent<UILabel>().font = f;
					}
					
					utiles.findChildByName(g , "Label - Title"		).GetComponent<UILabel>().text = reader.data[i].eng_title;
					utiles.findChildByName(g , "Label - Value"		).GetComponent<UILabel>().text = reader.data[i].eng_description;
				}
				// if this arabic language
				else if(Language.CurrentLanguage()==LanguageCode.AR)
				{
					// Languages other than EN and AR match neither branch, so the row keeps the
					// prefab's text and font.
					UIFont f = (UIFont)Resources.Load( theme + "/" + resolution + "/" + ArFont , typeof(UIFont));
					if(f!=null)
					{
						utiles.findChildByName(g , "Label - Title"		).GetComponent<UILabel>().font = f;
						utiles.findChildByName(g , "Label - Value"		).GetComponent<UILabel>().font = f;
					}
					
					string title		= reader.data[i].ar_title;
					string description	= reader.data[i].ar_description;
					
					// fix the letters of this text
					CharSetControl.fixArabicSymbols(	title			, ref title			);
					// fixArabicSymbols reads the first argument and writes the result back through
					// ref into the same variable.
					CharSetControl.fixArabicSymbols(	description		, ref description	);
					
					utiles.findChildByName(g , "Label - Title"		).GetComponent<UILabel>().text = title;
					utiles.findChildByName(g , "Label - Value"		).GetComponent<UILabel>().text = description;
				}

				// The parameter is the row name, which is the index into reader.data and not the
				// position among shown rows; if entry 0 is the current game, the first row is
				// named "1".
				utiles.findChildByName(g , "Install"		).GetComponent<UIButtonMessageParam>().target 		= this.gameObject;
				utiles.findChildByName(g , "Install"		).GetComponent<UIButtonMessageParam>().parameter 	= g.name;
				
				// Repositioning inside the loop lets the table grow as each icon arrives instead
				// of only at the end.
				parentOffset.GetComponent<UITable>().Reposition();
			}
			
			// save changes
			PlayerPrefs.Save();
			
			parentOffset.GetComponent<UITable>().Reposition();
			
			// hide the loading gui
			if(m)
			{
				// Uses the same "Get Games" key as ShowLoading so the same overlay is hidden.
				m.HideLoading("Get Games");
			}
		}
		else
		{
			// On failure existing rows are left as they are and only ErrorLabel is shown.
			if(Manager.Instance != null)
				if(!Manager.Instance.Release)
					Debug.Log("Error: " + www.error);
			
			// show the error label
			ErrorLabel.active = true;
		}
	}
	
	// retrieve texture
	public Texture2D RetrieveTexture(string pathToImage) 
	{
		// The argument is a game title, not a path; empty input, a path outside the persistent
		// data folder, or a missing file all give null.
		if(!string.IsNullOrEmpty(pathToImage))
		{
			string filename = Application.persistentDataPath + "/" + pathToImage + ".png";
			if(!IsInsidePersistentData(filename) || !File.Exists(filename))
			{
				return null;
			}
			
			// read the image
			Byte[] bytes = File.ReadAllBytes(filename);
			
			// read the width and the height
			int width 	= PlayerPrefs.GetInt(pathToImage + "_w", 0);
			int height 	= PlayerPrefs.GetInt(pathToImage + "_h", 0);
			
			// create the texture and load the image into it
		   	Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32 , false);
	    	// The width and height default to 0 when the keys are missing; LoadImage resizes the
	    	// texture to the PNG's own dimensions anyway.
	    	texture.LoadImage(bytes);
	    	return texture;
		}
		else
		{
			return null;
		}
	}
	
	// check that a file path resolves to a location inside the persistent data folder
	private static bool IsInsidePersistentData(string path)
	{
		try
		{
			// The root always ends in exactly one separator, so a root "/data/app" matches
			// "/data/app/x.png" but not "/data/apple/x.png".
			string root = Path.GetFullPath(Application.persistentDataPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
		}
		catch (Exception)
		{
			// GetFullPath throws on malformed paths, which are treated as outside the folder.
			return false;
		}
	}
	
	// load the data locally
	public void LoadLocally()
	{
		// load the saved games
		string all_data = PlayerPrefs.GetString("more_games_data" , string.Empty);
		
		// Cached text containing "error" in any letter case makes the method return without
		// building rows or fetching again.
		if(all_data.ToLower().Contains("error"))	
			return;
		
		// load the data if it exist
		if(!string.IsNullOrEmpty(all_data))
		{
			if(Manager.Instance != null)
				if(!Manager.Instance.Release)
					Debug.Log("MoreGames : Load Locally");
			
			// intialize an instance of parse json
			reader = JsonMapper.ToObject<MoreGames>(all_data);
			
			// get current game key
			string currentGameKey = PlayerPrefsWrapper.GetString("ApplicationKey");
			
			// loop for the count of the games
			for(int i = 0; i < reader.data.Count; i++)
			{
				// if this game is current game to be installed
				if(currentGameKey.ToLower()==reader.data[i].eng_title.ToLower() || reader.data[i].is_released=="0")
					continue;
				
				// if the comming soon label is active
				if(CommingSoonLabel.active)
					CommingSoonLabel.SetActiveRecursively( false );
				
				// craete an image
				reader.data[i].icon = RetrieveTexture(reader.data[i].eng_title);
				// When no cached file exists the icon falls back to a bundled resource by id, e.g.
				// id 7 loads "MoreGamesIcon/7"; it stays null if that is missing too.
				if(reader.data[i].icon == null)
					reader.data[i].icon = Resources.Load<Texture2D>("MoreGamesIcon/" + reader.data[i].id.ToString());
				
				// find the child 
				GameObject g = utiles.findChildByName(parentOffset , i.ToString());
				
				// if this gui doese not exist
				if(g==null)
				{
					// craete a new game gui
					g = (GameObject)Instantiate( gameGUIPrefab );
				}
			
				// set the name of the game
				g.name = i.ToString();
				g.transform.parent 			  = parentOffset.transform;
				g.transform.localScale  	  = new Vector3 (1.2f , 1.2f , 1.2f);
				g.transform.localPosition 	  = Vector3.zero;
				
				// link to the scrollview
				UIDragCamera dragCamera = g.GetComponent<UIDragCamera>();
				GameObject vc = utiles.findChildByName(parentOffset.transform.parent.gameObject , "View Camera");
				UIDraggableCamera viewCamera = vc.GetComponent<UIDraggableCamera>();
				dragCamera.draggableCamera = viewCamera;
				
				// image gui
				GameObject img = utiles.findChildByName(g , "image");
				
				// set the texture for this material
				img.GetComponent<UITexture>().material = new Material(img.GetComponent<UITexture>().material);
				img.GetComponent<UITexture>().material.mainTexture =  reader.data[i].icon;
				
				// if this enlgish language
				if(Language.CurrentLanguage()==LanguageCode.EN)
				{
					UIFont f = (UIFont)Resources.Load( theme + "/" + resolution + "/" + EngFont , typeof(UIFont));
					if(f!=null)
					{
						utiles.findChildByName(g , "Label - Title").GetComponent<UILabel>().font = f;
						utiles.findChildByName(g , "Label - Value").GetComponent<UILabel>().font = f;
					}
					
					utiles.findChildByName(g , "Label - Title").GetComponent<UILabel>().text = reader.data[i].eng_title;
					utiles.findChildByName(g , "Label - Value").GetComponent<UILabel>().text = reader.data[i].eng_description;
				}
				// if this arabic language
				else if(Language.CurrentLanguage()==LanguageCode.AR)
				{
					UIFont f = (UIFont)Resources.Load( theme + "/" + resolution + "/" + ArFont , typeof(UIFont));
					if(f!=null)
					{
						utiles.findChildByName(g , "Label - Title").GetComponent<UILabel>().font = f;
						utiles.findChildByName(g , "Label - Value").GetComponent<UILabel>().font = f;
					}
					
					string title		= reader.data[i].ar_title;
					string description	= reader.data[i].ar_description;
					
					// fix the letters of this text
					CharSetControl.fixArabicSymbols(	title			, ref title			);
					CharSetControl.fixArabicSymbols(	description		, ref description	);
					
					utiles.findChildByName(g , "Label - Title"		).GetComponent<UILabel>().text = title;
					utiles.findChildByName(g , "Label - Value"		).GetComponent<UILabel>().text = description;
				}

				utiles.findChildByName(g , "Install"		).GetComponent<UIButtonMessageParam>().target 		= this.gameObject;
				utiles.findChildByName(g , "Install"		).GetComponent<UIButtonMessageParam>().parameter 	= g.name;
			}
			
			// Unlike GetGames, this path repositions once after all rows are built, and hides any
			// loading overlay under the "Get Games" key.
			parentOffset.GetComponent<UITable>().Reposition();
			
			// hide the loading gui
			Manager m = FindObjectOfType<Manager>();
			if(m)
			{
				m.HideLoading("Get Games");
			}
		}
		else
		{
			// Only an empty cache reaches here, so the network is used only when nothing was
			// stored before.
			StartCoroutine(GetGames());
		}	
	}
	
	/// <summary>
	/// Result slot for GetImage, read by GetGames after its yield; reader holds the last parsed
	/// list and is indexed by OnSuccessGameClicked.
	/// </summary>
	Texture2D currentIcon;
	MoreGames reader;
	
	/// <summary>
	/// Sends the game id as a form field, which makes WWW post the request to
	/// "/more_games/getimage".
	/// </summary>
	public IEnumerator GetImage(string game_id)
	{
		currentIcon = null;
		
		WWWForm form = new WWWForm();
    	form.AddField( "game_id"	, 	game_id);
		
		string ServerUrl = PlayerPrefsWrapper.GetString("MoreGamesUrl");
		
		WWW www = new WWW(ServerUrl + "/more_games/getimage" , form);
		
		if(Manager.Instance != null)
			if(!Manager.Instance.Release)
				Debug.Log("URL : " + www.url);
		
		yield return www;
		try
		{
			if(string.IsNullOrEmpty(www.error))
			{
				if(Manager.Instance != null)
					if(!Manager.Instance.Release)
						Debug.Log(www.text);
				
				currentIcon = www.texture;
			}
			else
			{
				if(Manager.Instance != null)
					if(!Manager.Instance.Release)
						Debug.Log("Error: " + www.error);
			}
		}
		catch (Exception e)
		{
			if(Manager.Instance != null)
			   if(!Manager.Instance.Release)
			   	   Debug.Log(e.Message);
			
			if(Manager.Instance != null)
			   if(!Manager.Instance.Release)
			   	   Debug.Log(e.StackTrace);
			
		}
	}
		
	/// <summary>
	/// On game clicked .
	/// </summary>
	/// <param name='index'>
	/// Index.
	/// </param>
	public void OnGameClicked(string index)
	{
		// Reuses a ParentalLock already in the scene or instantiates the "ParentalLock" prefab
		// from Resources.
		ParentalLock parentalLock = FindObjectOfType(typeof(ParentalLock)) as ParentalLock;

		if(parentalLock==null)
		{
			GameObject lockPrefab = Resources.Load<GameObject>("ParentalLock");
			GameObject lockObject = (GameObject)Instantiate( lockPrefab );
			parentalLock = lockObject.GetComponent<ParentalLock>();
		}
		
		// The lock id joins a fixed prefix and the row index, e.g. "OnSuccessGameClicked_3" for
		// index "3".
		parentalLock.openLockScreenWithID( "OnSuccessGameClicked_" +  index );
		
		// disable colliders
		Collider[] colliders = (Collider[])FindObjectsOfType(typeof(Collider));
		// Every collider found is disabled while the lock screen is open; OnSuccessGameClicked
		// enables them again.
		foreach(Collider c in colliders)
		{
			c.enabled = false;	
		}	
	}
	
	/// <summary>
	/// ind indexes the full parsed list in reader, which matches the row names set in GetGames and
	/// LoadLocally.
	/// </summary>
	public void OnSuccessGameClicked(int ind)
	{
		if(Manager.Instance!=null)
			if(!Manager.Instance.Release)
				Debug.Log( ind );
		
		// open the url
		Application.OpenURL(reader.data[ind].link);
		
		// enable colliders
		Collider[] colliders = (Collider[])FindObjectsOfType(typeof(Collider));
		foreach(Collider c in colliders)
		{
			c.enabled = true;	
		}	
	}
	
	/// <summary>
	/// Only the Android branch acts: it shows SMS when the composer is available and logs a Flurry
	/// event.
	/// </summary>
	private void EnableFeatures()
    {
        if(SMS!=null)
			SMS.SetActiveRecursively ( false );
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
			if(EtceteraAndroid.isSMSComposerAvailable() && SMS!=null)
			{
				SMS.SetActiveRecursively ( true);
			}
			FlurryAnalytics.logEvent("About-TellFriend");
        }
    }
	
	public static void ComposeEmail()
	{
		// Localized strings pass through getUnfixed before use; off Android and iPhone they are
		// replaced by the "emailTitle" and "emailText" settings.
		string text = CharSetControl.getUnfixed(Language.Get("CamelRacing_Email_Text"));
		string recipients = CharSetControl.getUnfixed(Language.Get("CamelRacing_Email_Setup"));
		string title = CharSetControl.getUnfixed(Language.Get("CamelRacing_Email_Title"));
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
		    
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			FlurryAnalytics.logEvent("About-TellFriendEmail");
			// The recipient is empty, leaving the choice of address to the user.
			EtceteraAndroid.showEmailComposer(string.Empty , title ,  text , false);
		}
		else
		{
			title = PlayerPrefsWrapper.GetString("emailTitle" , string.Empty);
			text  = PlayerPrefsWrapper.GetString("emailText"  , string.Empty);
			
			// Escaping makes the values URL-safe, e.g. "Hi there" becomes "Hi%20there".
			title	= Uri.EscapeDataString(title);
			text 	= Uri.EscapeDataString(text);

			// create mailto text
			string mailto = "mailto:?subject=" + title +  "&body=" + text;
			if(Manager.Instance!=null)
				if(!Manager.Instance.Release)
					Debug.Log( mailto);

			// open email
			Application.OpenURL( mailto );
		}
	}
	
	public static void ComposeSupportEmail()
	{
		// get support email
		string supportEmail = PlayerPrefsWrapper.GetString("SupportEmail");
		string supportEmail2 = PlayerPrefsWrapper.GetString("SupportEmail2");
		
		string text = string.Empty;
		string title = string.Empty;
		
		string recipients = CharSetControl.getUnfixed(Language.Get("Support_Email_Setup"));
		string sent_title = CharSetControl.getUnfixed(Language.Get("Support_Email_Title"));
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
		    
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			FlurryAnalytics.logEvent("About-TellFriendEmail");
			// On Android the body is empty and the message goes to the "SupportEmail" setting.
			EtceteraAndroid.showEmailComposer(supportEmail , sent_title ,  text , false);
		}
		else
		{
			title = "I have a problem";
			text  = string.Empty;
			
			text = text.Replace("\n" , "%0A");
			
			// create mailto text
			string mailto = "mailto:" + supportEmail  + 
				"?subject=" + 	Uri.EscapeDataString(title)		+
				"&body="	+	text		;
			
			// check the supportemail2
			if(!string.IsNullOrEmpty(supportEmail2))
			{
			    // A cc is added only when "SupportEmail2" is set, e.g.
			    // "mailto:a@b?subject=I%20have%20a%20problem&body=&cc=c@d".
			    mailto += "&cc=" + supportEmail2;	
			}

			// open email
			Application.OpenURL( mailto );
		}
	}
		
	/// <summary>
	/// Only Android shows a composer; other platforms do nothing.
	/// </summary>
	public static void ComposeSMS()
	{
		string text = CharSetControl.getUnfixed(Language.Get("CamelRacing_SMS_Text"));
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			FlurryAnalytics.logEvent("About-TellFriendSMS");
			EtceteraAndroid.showSMSComposer(text);
		}
	}
	
	public static void AskForReview()
	{
		// The event is logged before the platform check, so it is recorded even on platforms that
		// open no link.
		FlurryAnalytics.logEvent("About-WriteReview");

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			// Each platform reads its own review link setting; iPhone and unlisted platforms open
			// nothing.
			Application.OpenURL(PlayerPrefsWrapper.GetString("ReviewLinkAndroid"));
		}
		else if(Application.platform == RuntimePlatform.OSXPlayer ||
				Application.platform == RuntimePlatform.OSXEditor)
		{
			Application.OpenURL(PlayerPrefsWrapper.GetString("ReviewLinkMac"));
		}
		else if(Application.platform == RuntimePlatform.WindowsEditor ||
				Application.platform == RuntimePlatform.WindowsPlayer)
		{
			Application.OpenURL(PlayerPrefsWrapper.GetString("ReviewLinkWindows"));
		}
	}
	
	public void Credits()
	{
		// Only logs a Flurry event.
		FlurryAnalytics.logEvent("About-Credits");
	}
	
	void OnDestroy()
	{
		if(Manager.Instance)
		{
			// Hides the "Get Games" overlay so it does not stay on screen when this object is
			// destroyed during a download.
			Manager.Instance.HideLoading("Get Games");
		}
	}
		
	#region MoreGames Json

	/// <summary>
	/// Field names match the JSON keys LitJson maps onto: a top-level "data" array of games.
	/// </summary>
	public class MoreGames
	{
		public 	List<Game>		data		= new List<Game>();
		
		public class Game
		{
			public 	int 		id;				// id of game
			public 	string 		eng_title;		// english title	
			public 	string 		eng_description;// english description
			public 	string 		ar_title;		// arabic title		
			public  string 		ar_description;	// arabic description
			public  string		link;			// application link	
			/// <summary>
			/// Kept as a string; the value "0" hides the game from the list.
			/// </summary>
			public  string		is_released;	// check if this application is released		
			/// <summary>
			/// Filled at runtime by GetGames or LoadLocally after parsing.
			/// </summary>
			public 	Texture2D	icon;			// application image
		}
	}

	#endregion
}
