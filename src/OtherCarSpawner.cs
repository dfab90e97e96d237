using UnityEngine;
using System.Collections;

/// <summary>
/// A spawn point of the race grid (a child of "spawnPoints"). The player's car takes one point,
/// which SelectedCar2 marks hasCar; each other point spawns a rival a frame later, as many as the
/// race has: the opponents of the career event whose gameID is "EventID", or in a quick race this
/// point's `opponent` while fewer than "gameAIPlayers" rivals stand before it; a practice race has
/// none. The rival (the opponent's model from Resources) waits for the start, drives on
/// spawnAtLine and joins the race's aiCars. `car` is the car standing on this point.
/// </summary>
public class OtherCarSpawner : MonoBehaviour
{
	public enum LineType { Left, Center, Right }

	public LineType spawnAtLine = LineType.Center;
	public bool hasCar = false;
	public bool sparkFlag = true;
	public GameObject car;
	public Opponent opponent = new Opponent();

	IEnumerator Start()
	{
		// The player's car is placed first, in SelectedCar2's Start.
		yield return null;
		if(hasCar)
		{
			CarMain main = FindObjectOfType(typeof(CarMain)) as CarMain;
			if(main && main.getSelectedCar())
			{
				car = main.getSelectedCar().gameObject;
			}
			yield break;
		}
		RacingSystem system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		Opponent rival = OpponentAt(FreeIndex());
		if(system == null || rival == null)
		{
			yield break;
		}
		GameObject model = (GameObject)Resources.Load(rival.model, typeof(GameObject));
		if(model == null)
		{
			Debug.LogError("rival car " + rival.model + " not found");
			yield break;
		}
		car = (GameObject)Instantiate(model, transform.position, transform.rotation);
		car.name = rival.name;
		GameObject cars = GameObject.Find("cars");
		if(cars)
		{
			car.transform.parent = cars.transform;
		}
		MySpawnPointIs mySpawn = car.GetComponent<MySpawnPointIs>();
		if(mySpawn == null)
		{
			mySpawn = car.AddComponent<MySpawnPointIs>();
		}
		mySpawn.spawn = gameObject;
		CheckPointChecker checker = car.GetComponent<CheckPointChecker>();
		if(checker == null)
		{
			checker = car.AddComponent<CheckPointChecker>();
		}
		checker.sparkOnCollision = sparkFlag;
		AI4EdyVehiclePhysics ai = car.GetComponent<AI4EdyVehiclePhysics>();
		if(ai)
		{
			ai.applyInput = false;
		}
		car.BroadcastMessage("SetDriverName", rival.name, SendMessageOptions.DontRequireReceiver);
		system.aiCars.Add(car);
	}

	/// <summary>
	/// The number of free spawn points before this one.
	/// </summary>
	int FreeIndex()
	{
		int index = 0;
		if(transform.parent == null)
		{
			return index;
		}
		foreach(Transform point in transform.parent)
		{
			if(point == transform)
			{
				break;
			}
			OtherCarSpawner spawner = point.GetComponent<OtherCarSpawner>();
			if(spawner && !spawner.hasCar)
			{
				index++;
			}
		}
		return index;
	}

	Opponent OpponentAt(int index)
	{
		if(PlayerPrefsWrapper.GetString("selected_gameType", "lap").ToLower() == "practice")
		{
			return null;
		}
		if(PlayerPrefsWrapper.GetString("selected_gameMode", "quickrace").ToLower() == "career")
		{
			GameInfoData data = (GameInfoData)Resources.Load("eventsList", typeof(GameInfoData));
			string eventId = PlayerPrefsWrapper.GetString("EventID", "Event 0").ToLower();
			foreach(GameInfo game in data.gameList)
			{
				if(game.gameID.ToLower() == eventId)
				{
					return index < game.oppList.Count ? game.oppList[index] : null;
				}
			}
			return null;
		}
		return index < PlayerPrefsWrapper.GetInt("gameAIPlayers", 0) ? opponent : null;
	}
}
