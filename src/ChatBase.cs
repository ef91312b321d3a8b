using System.Collections;
using UnityEngine;

/// <summary>
/// A dialogue box; each line shows after its delay and completes when the player taps on, Close when
/// the box is gone. face names a portrait sprite, shown on the speaker's side.
/// </summary>
public class ChatBase : MonoBehaviour
{
	private const float FadeTime = 0.3f;

	public PPTextMesh textMesh;

	public PPSprite leftFace;

	public PPSprite rightFace;

	public PPButtonBase nextButton;

	public PPOpacityController opacityController;

	private bool _next;

	public YieldInstruction SpeakEmpty(string text, float delay)
	{
		return StartCoroutine(Speak(null, null, text, delay));
	}

	public YieldInstruction SpeakLeft(string face, string text, float delay)
	{
		return StartCoroutine(Speak(face, null, text, delay));
	}

	public YieldInstruction SpeakRight(string face, string text, float delay)
	{
		return StartCoroutine(Speak(null, face, text, delay));
	}

	public YieldInstruction Close()
	{
		return StartCoroutine(FadeOut());
	}

	private void Awake()
	{
		nextButton.Tap = button => _next = true;
	}

	private IEnumerator Speak(string left, string right, string text, float delay)
	{
		yield return new WaitForSeconds(delay);
		leftFace.Play(left);
		rightFace.Play(right);
		textMesh.text = text;
		_next = false;
		while (!_next)
		{
			yield return null;
		}
	}

	private IEnumerator FadeOut()
	{
		for (float time = 0; time < FadeTime; time += Time.deltaTime)
		{
			opacityController.opacity = 1 - time / FadeTime;
			yield return null;
		}

		Destroy(gameObject);
	}
}
