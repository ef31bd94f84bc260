/*
 * A serializable per-client record of name, id, position, score and plane index.
 */
using UnityEngine;

[System.Serializable]
public class ClientData
{
	public string name;
	public int clientId;
	public float posX;
	public float posY;
	public float posZ;

	public int score;
	public int planeId;
}
