using System;
using UnityEngine;

/// <summary>
/// Full-screen comic frames with a dialogue box. Books run the story from their own Start.
/// </summary>
public class ComicsScreen : MonoBehaviour
{
	public ChatBase chatPrototype;

	/// <summary>
	/// Completes once the new frame is shown; written by a later issue.
	/// </summary>
	public YieldInstruction SwitchFrame(PPTextureBundle frame)
	{
		throw new NotImplementedException();
	}

	public ChatBase OpenChat()
	{
		return OpenChat(chatPrototype);
	}

	public ChatBase OpenChat(ChatBase prototype)
	{
		ChatBase chat = (ChatBase)Instantiate(prototype, prototype.transform.position, Quaternion.identity);
		chat.gameObject.SetActive(true);
		return chat;
	}
}
