/*
 * Holds cars inside this trigger at full brake with no throttle, every frame, until they leave.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpeedBreaker : MonoBehaviour
{
	List<CarControl> cars;
	public float brakeAmount = 1.0f;
	
	void  Awake ()
	{
		cars = new List<CarControl>();
	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		foreach(CarControl c in cars)
		{
			c.motorInput = 0;
			c.brakeInput = brakeAmount;
		}
	}

	void Remove(CarControl c)
	{
		for(int i=0;i<cars.Count;i++)
		{
			if(cars[i] == c)
			{
				cars.RemoveAt(i);
				break;
			}
		}
	}
	
	void OnTriggerEnter(Collider other) 
	{
		GameObject g = other.gameObject;
		// Climbs from the collider to the first ancestor with a Rigidbody and adds its CarControl;
		// a car with several colliders is added once per collider, and each exit removes one
		// entry, so it stays held until all of them have left.
		while(g.rigidbody == null && g.transform.parent != null)
		{
			g = g.transform.parent.gameObject;
		}
		if(g.rigidbody)
		{
			CarControl c = g.GetComponent<CarControl>();
			if(c) cars.Add(c);
		}
	}
	void OnTriggerExit(Collider other) 
	{
		GameObject g = other.gameObject;
		while(g.rigidbody == null && g.transform.parent != null)
		{
			g = g.transform.parent.gameObject;
		}
		if(g.rigidbody)
		{
			CarControl c = g.GetComponent<CarControl>();
			if(c) Remove(c);
		}
	}
}
