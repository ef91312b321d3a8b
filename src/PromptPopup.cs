using System.Collections;
using UnityEngine;

/// <summary>
/// A yes/no question, built from the product's "Prefabs/PromptPopup".
/// </summary>
public class PromptPopup : Popup
{
	public TextMesh textMesh;

	public PPButtonBase yesButton;

	public PPButtonBase noButton;

	public PromptPopupResult result { get; private set; }

	/// <summary>
	/// Name of the answer, "yes" or "no"; stays readable after the popup is destroyed.
	/// </summary>
	public string currentEvent { get; private set; }

	public static PromptPopup Create(float z, string text)
	{
		PromptPopup popup = Load<PromptPopup>("PromptPopup", z);
		popup.textMesh.text = text;
		popup.gameObject.SetActive(true);
		return popup;
	}

	/// <summary>
	/// Completes once the player has answered, before the popup fades out.
	/// </summary>
	public YieldInstruction WaitForResult()
	{
		return StartCoroutine(WaitRoutine());
	}

	protected override void OnOpen()
	{
		yesButton.Tap = OnYes;
		noButton.Tap = OnNo;
	}

	private IEnumerator WaitRoutine()
	{
		while (result == PromptPopupResult.None)
		{
			yield return null;
		}
	}

	private void OnYes(PPButtonBase button)
	{
		Answer(PromptPopupResult.Yes, "yes", button);
	}

	private void OnNo(PPButtonBase button)
	{
		Answer(PromptPopupResult.No, "no", button);
	}

	private void Answer(PromptPopupResult answer, string name, PPButtonBase button)
	{
		if (result != PromptPopupResult.None)
		{
			return;
		}

		result = answer;
		currentEvent = name;
		Close(button);
	}
}
