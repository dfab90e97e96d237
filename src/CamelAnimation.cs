/*
 * Animates the child model named "Camel" from the rigidbody's horizontal speed, cross-fading
 * between idle, walk and run clips, with timed boost clips that take priority. Start caches the
 * input relay, the checkpoint checker and the model, then starts idle. Update measures speed each
 * frame and picks a clip unless a boost is running. Every switch goes through an *Anim helper,
 * which picks a random clip via GetRandomAnimation.
 */
using UnityEngine;

public class CamelAnimation : MonoBehaviour
{
	public GameObject model;
	
	/// <summary>
	/// Clip-name pools for each kind; one name is picked at random on each switch, and an empty
	/// pool yields an empty name.
	/// </summary>
	public string[] Idle = new string[]{ "Idle01", "Idle02", "Idle03", "Idle04", "Idle05" };
	public string[] Walk = new string[]{ "Walk" };
	public string[] Run = new string[]{ "Run01", "Run02" };
	public string[] Jump = new string[]{ "Jump" };
	public string[] Slide = new string[]{ "Slide" };
	public string[] BoostUp = new string[]{ "BoostUp" };
	public string[] BoostDown = new string[]{ "BoostDown" };
	
	private string playingAnim = string.Empty;
	/// <summary>
	/// Kind of the current clip; each helper returns early when it matches, so calling one every
	/// frame does not restart the cross-fade.
	/// </summary>
	private string playingAnimType = string.Empty;
	private AnimationState camelAnimation_idle;
	private AnimationState camelAnimation_run;
	
	/// <summary>
	/// Horizontal speed times 3.6, the m/s to km/h factor; rewritten every Update.
	/// </summary>
	public float Speed = 0;
	
	private float elapsed = 0;
	private float period = 0;
	private bool boostUpAnimation = false;
	private bool boostDownAnimation = false;
	private RelayGUIInput relayInput;
	public GameObject racer;
	private CheckPointChecker checker;
	public bool basedOnSpeed = false;

	// Use this for initialization
	void Start ()
	{
		relayInput = GameObject.Find( "MAIN" ).GetComponent<RelayGUIInput>();
		checker = gameObject.GetComponent<CheckPointChecker>();
		model = utiles.findChildByName(gameObject, "Camel");
		model.animation.animatePhysics = true;
		IdleAnim();
	}		
	
	void Update()
	{
		 
		if(!model) return;
		
		elapsed += Time.deltaTime;
		// A boost returns early so speed logic cannot replace its clip; e.g. DoBoostUpAnimation(2)
		// holds the clip for about 2 s, and locomotion resumes the frame after the flag clears.
		if(boostUpAnimation)
		{
			if(elapsed >= period)
				boostUpAnimation = false;
			else
				BoostUpAnim();
		
			return;
		}
		
		if(boostDownAnimation)
		{
			if(elapsed >= period)
				boostDownAnimation = false;
			else
				BoostDownAnim();
		
			return;
		}
		
		
		float horizontalSpeed;
        Vector2 hvel;
        // Projecting velocity onto forward and right drops the vertical part, so falling or
        // jumping adds nothing to speed.
        hvel = new Vector2(Vector3.Dot(rigidbody.velocity, transform.forward), Vector3.Dot(rigidbody.velocity, transform.right));
        
		horizontalSpeed = hvel.magnitude;
		Speed = horizontalSpeed * 3.6f;
		
		 
		// Before the track percentage reaches 0.5, forward input between 1 and 30 already selects
		// run; after that, or with no checker, speed alone decides.
		if( checker && checker.TotalTrackPercentage < 0.5f ) 
		{
			if(Speed <= 1)
			{
				 IdleAnim();
			}
			else if(Speed > 1 && Speed <= 30)
			{
				if( relayInput != null && relayInput.filteredVector.y > 0 )
				{
					RunAnim();
				}
				else
				{
					 WalkAnim();
				}
			}
			else if(Speed > 30)
			{
				RunAnim();
				// Speed 60 gives 0.6, clamped to 0.9; 110 gives 1.1; 150 clamps to 1.25. RunAnim
				// runs first, so playingAnim names the run clip.
				if( basedOnSpeed && model.animation[playingAnim] )
				{
					model.animation[playingAnim].speed = Mathf.Clamp( Speed / 100, 0.9f, 1.25f );
				}
			}
		}
		else
		{
			if(Speed <= 1)
			{
				 IdleAnim();
			}
			else if(Speed > 1 && Speed <= 30)
			{
				 WalkAnim();
			}
			else if(Speed > 30)
			{
				RunAnim();
				if( basedOnSpeed && model.animation[playingAnim])
				{
					model.animation[playingAnim].speed = Mathf.Clamp( Speed / 100, 0.9f, 1.25f );
				}
			}
		}
	}
	
	public void DoBoostUpAnimation( float p )
	{
		period = p;
		elapsed = 0;
		boostDownAnimation = false;
		boostUpAnimation = true;
		BoostUpAnim();
		
		if( racer )
		{
			// DontRequireReceiver stops SendMessage from logging an error when racer has no
			// matching method.
			racer.SendMessage( "DoBoostUpAnimation", period, SendMessageOptions.DontRequireReceiver );
		}
	}
	
	public void DoBoostDownAnimation( float p )
	{
		period = p;
		elapsed = 0;
		boostUpAnimation = false;
		boostDownAnimation = true;
		BoostDownAnim();
		
		if( racer )
		{
			racer.SendMessage( "DoBoostDownAnimation", period, SendMessageOptions.DontRequireReceiver );
		}
	}
	
	void IdleAnim()
	{
		if(playingAnimType == "Idle") return;

		playingAnim = GetRandomAnimation("Idle");
		
		if(model.animation[playingAnim] != null)
		{
			// Layers rise with kind, from idle 0 to boost-down 4; StopAll fades out every other
			// clip during the one-second blend.
			model.animation[playingAnim].layer = 0;
			model.animation.CrossFade(playingAnim, 1.0f, PlayMode.StopAll);
			playingAnimType = "Idle";
		}
	}
	
	void WalkAnim()
	{
		if(playingAnimType == "Walk") return;
		
		playingAnim = GetRandomAnimation("Walk");
		
		if(model.animation[playingAnim] != null)
		{
			model.animation[playingAnim].layer = 1;
			model.animation.CrossFade(playingAnim, 1.0f, PlayMode.StopAll);
			playingAnimType = "Walk";
		}
	}
	
	void RunAnim()
	{
		if(playingAnimType == "Run") return;
		
		playingAnim = GetRandomAnimation("Run");
		
		if(model.animation[playingAnim] != null)
		{
			model.animation[playingAnim].layer = 2;
			model.animation.CrossFade(playingAnim, 1.0f, PlayMode.StopAll);
			playingAnimType = "Run";
		}
	}
	
	void BoostUpAnim()
	{
		if(playingAnimType == "BoostUp") return;
		
		playingAnim = GetRandomAnimation("BoostUp");
		
		if(model.animation[playingAnim] != null)
		{
			model.animation[playingAnim].layer = 3;
			model.animation.CrossFade(playingAnim, 0.5f, PlayMode.StopAll);
			playingAnimType = "BoostUp";
		}
	}
	
	void BoostDownAnim()
	{
		if(playingAnimType == "BoostDown") return;
		
		playingAnim = GetRandomAnimation("BoostDown");
		
		if(model.animation[playingAnim] != null)
		{
			model.animation[playingAnim].layer = 4;
			model.animation.CrossFade(playingAnim, 0.5f, PlayMode.StopAll);
			playingAnimType = "BoostDown";
		}
	}
	
	string GetRandomAnimation(string type)
	{
		// Lowercasing lets callers pass "BoostUp" or "boostup". Integer Random.Range excludes its
		// max, so every index is reachable. An unknown kind logs an error and returns a
		// placeholder name.
		type = type.ToLower();
		string clip = string.Empty;
		switch(type)
		{
			case "idle":
				if(Idle.Length > 0)
					clip = Idle[Random.Range(0, Idle.Length)];
			break;
			
			case "walk":
				if(Walk.Length > 0)
					clip = Walk[Random.Range(0, Walk.Length)];
			break;
			
			case "run":
				if(Run.Length > 0)
					clip = Run[Random.Range(0, Run.Length)];
			break;
			
			case "jump":
				if(Jump.Length > 0)
					clip = Jump[Random.Range(0, Jump.Length)];
			break;
			
			case "slide":
				if(Slide.Length > 0)
					clip = Slide[Random.Range(0, Slide.Length)];
			break;
			
			case "boostup":
				if(BoostUp.Length > 0)
					clip = BoostUp[Random.Range(0, BoostUp.Length)];
			break;
			
			case "boostdown":
				if(BoostDown.Length > 0)
					clip = BoostDown[Random.Range(0, BoostDown.Length)];
			break;
			
			default:
				Debug.LogError("No Anim found : " + type);
				clip = "No Animation Exists";
			break;
		}
		
		return clip;
	}
}
