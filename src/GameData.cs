/*
 * A plain container for a game's name, id, clients, points, type and level.
 */
using UnityEngine;

public class GameData
{
	public string name;
	public int gameId;
	public ClientData[] clients;
	public int[] pointList;
	public int gameType;
	public int levelId;
}
