/*
 * Registers the camel prefab, a splash prefab and the camel scene, builds the race with a rival
 * spawner and three ground surfaces, then plays it. Camel builds the ridden car from Prefabs.Car
 * and adds an animated model whose clip names Anim reads back. Ride stands in for physics by
 * setting the rigidbody's velocity every frame. The footstep steps send OnTriggerEnter to the foot
 * by hand. Register must run before Build, since the water's effect is loaded from the splash
 * resource.
 */
using UnityEngine;
using static Example.Build;
using static Example.Host;

namespace Example
{
	/// <summary>
	/// The camel race ("camel"): the player rides CamelCar01 from the grid's first point, where
	/// SpawnCamelCar brings the rival in on the left racing line. The Example plays the physics: the
	/// camel's speed, and its foot entering water, sand and rock.
	/// </summary>
	public static class CamelScene
	{
		/// <summary>
		/// These are the clip names the model holds. Clips starting with "Boost" are added as
		/// non-looping; all the others loop.
		/// </summary>
		static readonly string[] Clips = { "Idle01", "Idle02", "Idle03", "Idle04", "Idle05", "Walk", "Run01", "Run02", "Jump", "Slide", "BoostUp", "BoostDown" };

		public static void Register()
		{
			Engine.RegisterResource("CamelCar01", Camel());
			Engine.RegisterResource("splash", Engine.Prefab("splash", null));
			Scenes.Add("camel", "camel race: the rival spawned on its racing line; idle, walk, run and boost animations; footsteps in water and sand", Build, Play);
		}

		/// <summary>A camel: a car (Prefabs.Car) ridden as a camel, with its animated model, its boost and a foot that splashes.</summary>
		static GameObject Camel()
		{
			GameObject camel = Prefabs.Car("CamelCar01");
			// basedOnSpeed is set, so the animation is meant to follow the speed that the Ride
			// steps vary.
			camel.AddComponent<CamelAnimation>().basedOnSpeed = true;
			camel.AddComponent<ApplyBoost>();
			Animation model = Obj("Camel", camel).AddComponent<Animation>();
			foreach (string clip in Clips)
				model.AddClip(new AnimationClip { name = clip, loop = !clip.StartsWith("Boost") }, clip);
			// The foot child carries the audio source that the footstep steps inspect.
			GameObject foot = Obj("foot", camel);
			foot.AddComponent<AudioSource>();
			foot.AddComponent<FootStepEffect>();
			return camel;
		}

		static void Build()
		{
			SelectedCar2 player = RaceScene.Grid0(1);
			// The player's default car is the camel registered under this name.
			player.defaultCar = "CamelCar01";
			RaceScene.Lines();
			GameObject start = Find("spawnPoints/0");
			// The rival spawner sits on the grid's first point and uses RacingLine2. It has its
			// own start, placed by RaceScene.At on the second lane.
			SpawnCamelCar rival = start.AddComponent<SpawnCamelCar>();
			rival.racingLine = Find("RacingLine2").GetComponent<RacingLine>();
			rival.carSpawnPoint = Obj("rivalStart").transform;
			rival.carSpawnPoint.position = RaceScene.At(-1.5f, RaceScene.Lanes[1]);

			GameObject water = Obj("water");
			water.AddComponent<Collider>().isTrigger = true;
			// Resources.Load returns the splash prefab registered in Register. Only water gets a
			// particle effect.
			water.AddComponent<CollisionParticleEffect>().effect = (GameObject)Resources.Load("splash");
			// The first audio slot is replaced. Water's splash plays at half volume, while sand
			// sets no volume modifier.
			water.AddComponent<CollisionSoundEffect>().audioClips[0] = new CollisionSoundEffect.AudioClips { audioClip = new AudioClip { name = "splash" }, volumeModifier = 0.5f };
			GameObject sand = Obj("sand");
			sand.AddComponent<Collider>().isTrigger = true;
			sand.AddComponent<CollisionSoundEffect>().audioClips[0] = new CollisionSoundEffect.AudioClips { audioClip = new AudioClip { name = "sand" } };
			// Rock has a solid collider and no effect components, so it sets neither a sound nor a
			// splash.
			Obj("rock").AddComponent<Collider>();
		}

		static string Anim(GameObject camel)
		{
			Animation model = camel.transform.Find("Camel").GetComponent<Animation>();
			// The playing clip's name indexes its state to read the playback speed, which is
			// printed to two decimals.
			return model.playing + " at " + model[model.playing].speed.ToString("0.00") + "x";
		}

		static void Ride(GameObject camel, float metresPerSecond, int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				// Velocity is set again every frame so the speed stays fixed for the whole ride.
				camel.rigidbody.velocity = camel.transform.forward * metresPerSecond;
				Engine.Frame();
			}
		}

		static void Play()
		{
			Say("== the player's camel on the grid");
			Application.LoadLevel("camel");
			Engine.Run(3);
			GameObject camel = Find("MAIN").GetComponent<CarMain>().getSelectedCar().gameObject;
			OtherCarSpawner spot = Find("spawnPoints/0").GetComponent<OtherCarSpawner>();
			Say("  " + camel.name + " at " + camel.transform.position + "; the spot holds " + spot.car.name + " (taken: " + spot.hasCar + ")");

			Say("== the rival is called in (the scene's trigger sends SpawnAICar)");
			Find("spawnPoints/0").SendMessage("SpawnAICar");
			// The rival is taken as the last child of "cars", which is the car the spawn just
			// added.
			GameObject rival = Find("cars").transform.GetChild(Find("cars").transform.childCount - 1).gameObject;
			ProRacingAI ai = rival.GetComponent<AI4EdyVehiclePhysics>().proRacingAI;
			KeepCarAroundMainPlayer pace = rival.GetComponent<KeepCarAroundMainPlayer>();
			Say("  " + rival.name + " at " + rival.transform.position + " on racing line " + ai.currentRacingLine + " (RacingLine2), AI driving " + rival.GetComponent<AI4EdyVehiclePhysics>().applyInput
				+ ", respawn on stuck/out of limits/wrong way " + ai.commonParameters.respawn.respawnOnStuck + "/" + ai.commonParameters.respawn.respawnOutOfLimits + "/" + ai.commonParameters.respawn.respawnOnWrongWay
				+ " after " + ai.commonParameters.respawn.timeStuckTillRespawn + " s, avoids collisions " + ai.aiParameters.collisionAvoidance.enabled
				+ ", steering " + ai.aiParameters.traits.steeringSensibility.ToString("0.00"));
			Say("  paced against the player's checker: " + (pace.playerCheckeer == camel.GetComponent<CheckPointChecker>()) + ", up x" + pace.speedUpFactor + ", down x" + pace.speedDownFactor);
			Engine.Run(60);
			Say("  rival standing: " + Anim(rival));

			Say("== the player's camel: standing, walking, running, boosting");
			Ride(camel, 0f, 5);
			Say("  0 km/h: " + Anim(camel));
			// Speeds are in metres per second: 5, 20 and 35 m/s times 3.6 give the 18, 72 and 126
			// km/h printed.
			Ride(camel, 5f, 5);
			Say("  18 km/h: " + Anim(camel));
			Ride(camel, 20f, 5);
			Say("  72 km/h: " + Anim(camel));
			Ride(camel, 35f, 5);
			Say("  126 km/h: " + Anim(camel));
			RelayGUIInput relay = Find("MAIN").GetComponent<RelayGUIInput>();
			// Boost goes through the relay's doBoost and is held for 65 frames before release.
			relay.doBoost(true);
			Ride(camel, 35f, 5);
			Say("  boost pressed: " + Anim(camel));
			Ride(camel, 35f, 60);
			Say("  a second later: " + Anim(camel));
			relay.doBoost(false);
			Ride(camel, 35f, 5);
			Say("  boost released: " + Anim(camel));
			Ride(camel, 0f, 60);
			Say("  stopped again: " + Anim(camel));

			Say("== footsteps: the camel's foot enters water, sand and rock");
			AudioSource foot = camel.transform.Find("foot").GetComponent<AudioSource>();
			foreach (string surface in new[] { "water", "sand", "rock" })
			{
				// The clip is cleared first so a sound left from the previous surface is not
				// reported again.
				foot.clip = null;
				foot.gameObject.SendMessage("OnTriggerEnter", Find(surface).GetComponent<Collider>());
				Engine.Frame();
				Say("  " + surface + ": sound " + (foot.clip != null ? foot.clip.name + " at volume " + foot.volume + (foot.isPlaying ? ", playing" : "") : "none") + ", splash shown: " + (GameObject.Find("splash(Clone)") != null));
				// 50 frames pass before the foot enters the next surface.
				Engine.Run(50);
			}
		}
	}
}
