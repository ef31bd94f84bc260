/*
 * Holds one chat line's text and its sender's name, set by the constructor.
 */
using UnityEngine;

public class ChatMessage
{
	public string message;
	public string sender;

	public ChatMessage(string pMessage, string pSender)
	{
		message = pMessage;
		sender = pSender;
	}
}
