/*
 * A serializable lobby record: name, capacity, current count, id, owner and members.
 */
using UnityEngine;

[System.Serializable]
public class LobbyData
{
	public string name;
	public int maxConnections;
	public int connections;
	public int lobbyId;
	public ClientData owner;
	public ClientData[] clients;
}
