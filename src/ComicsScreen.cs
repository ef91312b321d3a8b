using System.Collections;
using UnityEngine;

/// <summary>
/// Full-screen comic frames with a dialogue box. Books run the story from their own Start. Frames are
/// inactive objects with an opacity controller; the new one fades in over the shown one.
/// </summary>
public class ComicsScreen : MonoBehaviour
{
	private const float FadeTime = 0.5f;

	public ChatBase chatPrototype;

	private PPTextureBundle _frame;

	/// <summary>
	/// Completes once the new frame is shown.
	/// </summary>
	public YieldInstruction SwitchFrame(PPTextureBundle frame)
	{
		return StartCoroutine(FadeIn(frame));
	}

	public ChatBase OpenChat()
	{
		return OpenChat(chatPrototype);
	}

	public ChatBase OpenChat(ChatBase prototype)
	{
		ChatBase chat = Instantiate(prototype, prototype.transform.position, Quaternion.identity);
		chat.gameObject.SetActive(true);
		return chat;
	}

	private IEnumerator FadeIn(PPTextureBundle frame)
	{
		PPOpacityController fade = frame.GetComponent<PPOpacityController>();
		frame.gameObject.SetActive(true);
		for (float time = 0; time < FadeTime; time += Time.deltaTime)
		{
			fade.opacity = time / FadeTime;
			yield return null;
		}

		fade.opacity = 1;
		if (_frame)
		{
			_frame.gameObject.SetActive(false);
		}

		_frame = frame;
	}
}
