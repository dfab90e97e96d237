/*
 * Gives OnActivateCommand messages a receiver; the handler ignores the state it gets.
 */
using UnityEngine;

public class ActivateCommandReceiver : MonoBehaviour
{
	private void OnActivateCommand(bool state)
	{
		
	}
}
