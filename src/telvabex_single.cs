/*
 * Empty component; Start and Update do nothing.
 */
using UnityEngine;

public class telvabex_single : MonoBehaviour
{
	
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
}
