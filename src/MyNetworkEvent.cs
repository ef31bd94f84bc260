/*
 * Wraps one event type tag; ClientHUD takes the types it handles out of the client's networkevents
 * list.
 */
using UnityEngine;

public class MyNetworkEvent 
{
	public enum MyNetworkEventType
	{
		LobbyTerminated,
		LobbyInfoRefreshed,
		OpenLobbyListRefreshed,
		ServerShutdown,
		ChatMessage,
		LobbyMessage,
		LobbyClientsRefreshed,
		GameStarted,
		GameEnded,
		GameClientsRefreshed,
		GameEndScore,
		GameInfo,
        GameStartCountdown
	}
	public MyNetworkEventType type;

	public MyNetworkEvent (MyNetworkEventType pEventType) 
	{
		type = pEventType;
	}
}
