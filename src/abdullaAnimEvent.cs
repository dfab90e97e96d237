using UnityEngine;

public class abdullaAnimEvent : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	/// <summary>
	/// Animation events call this method by name, and stepId is not used.
	/// </summary>
	void walkSound(float stepId)
	{
		
	}
}
