using UnityEngine;

/// <summary>
/// Marks a car that was created over the network: owner is the player whose Network.Instantiate
/// made it; sendVel tells whether its velocity is sent along with its position.
/// </summary>
public class NetworkRigidbody : MonoBehaviour
{
	public NetworkPlayer owner;
	public bool sendVel = true;

	void OnNetworkInstantiate(NetworkMessageInfo info)
	{
		owner = info.sender;
	}
}
