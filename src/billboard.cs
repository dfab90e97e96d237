/*
 * Turns this object to face along the line from the named camera to itself every fifth physics
 * step, and disables itself when the camera is missing.
 */
using System;
using UnityEngine;

public class billboard : MonoBehaviour
{
	Vector3 forward;
	public string cameraString = "MainCamera";
	public GameObject mainCamera;
	private int updateInputEvery = 5;
	private int currentUpdate;
	// Use this for initialization
	void Start ()
	{
		SetCamera (cameraString);
	}
	
	public void SetCamera (string cameraName)
	{
		mainCamera = GameObject.Find (cameraName);
		
		// A static object is made non-static, with an error logged, because this component rotates
		// it.
		if (gameObject.isStatic) {
			gameObject.isStatic = false;
			Debug.LogError ("moving static cause performance problem");
		}
		if (mainCamera != null) {	
			enabled = true;
		}
	}
	
	void FixedUpdate ()
	{
		
		currentUpdate++;
		// Counts physics steps and acts only when the counter reaches 5.
		if(currentUpdate >= updateInputEvery)
		{
			currentUpdate  = 0;
			
		}
		else
		{
			return;
		}
		if (mainCamera != null) {
			forward = transform.position-mainCamera.transform.position;
			
			//---forward
			forward.Normalize();
			transform.forward = forward;
			
		}
		else
		{
			enabled = false;
		}
	}
}
