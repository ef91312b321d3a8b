using System;
using UnityEngine;

/// <summary>
/// A dialogue box; each line completes when it has been read, Close when the box is gone. face names
/// a portrait sprite. Written by a later issue.
/// </summary>
public class ChatBase : MonoBehaviour
{
	public YieldInstruction SpeakEmpty(string text, float delay)
	{
		throw new NotImplementedException();
	}

	public YieldInstruction SpeakLeft(string face, string text, float delay)
	{
		throw new NotImplementedException();
	}

	public YieldInstruction SpeakRight(string face, string text, float delay)
	{
		throw new NotImplementedException();
	}

	public YieldInstruction Close()
	{
		throw new NotImplementedException();
	}
}
