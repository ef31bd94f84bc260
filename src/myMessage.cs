/*
 * A serializable message record: a type tag (unknown by default) plus position, name, text (empty
 * by default), socket, lobby and client ids, a point list, a general number field and a lobby
 * array. The enum groups its values into connection, lobby and in-game messages.
 */
using UnityEngine;

[System.Serializable]
public class myMessage
{
	public MessageType type = MessageType.unknown;

	public float posX;
	public float posY;
	public float posZ;
	public string name;
	public string text = string.Empty;
	public int socketId;
	public int lobbyId;
	public int clientId;
	public int[] pointList;
	public float multiUsedNumber;
	public LobbyData[] lobbies;

	public enum MessageType
	{
		connect,
		disconnect,
		clientInfoUpdate,
		update,
		message,
		unknown,

		createLobby,
		closeLobby,
		joinLobby,
		leaveLobby,
		lobbyTerminated,
        
		openLobbyList,
		lobbyInfo,
		lobbyMessage,
        lobbyChatMessage,

		lobbyPositionUpdate,
		gameStartInfo,
		gamePositionUpdate,
		gameScoredPoint,
		gameEnded,
		gameEndScore,
		gameCountdownStarted,
		gameStarted,
		leaveGame
	}
}
