using UnityEngine;

/// <summary>
/// The spawn point the car started from; the race reads the racing line of that point's OtherCarSpawner.
/// </summary>
public class MySpawnPointIs : MonoBehaviour
{
	public GameObject spawn;
}
