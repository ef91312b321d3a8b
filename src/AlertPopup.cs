using UnityEngine;

/// <summary>
/// A message with one dismiss button, built from the product's "Prefabs/AlertPopup".
/// </summary>
public class AlertPopup : Popup
{
	public TextMesh textMesh;

	public PPButtonBase okButton;

	/// <summary>
	/// Set on dismissal; a plain property, so it stays readable after the popup is destroyed.
	/// </summary>
	public bool isFinished { get; private set; }

	public static AlertPopup Create(float z, string text)
	{
		return Show(Load<AlertPopup>("AlertPopup", z), text);
	}

	protected static T Show<T>(T popup, string text) where T : AlertPopup
	{
		popup.textMesh.text = text;
		popup.gameObject.SetActive(true);
		return popup;
	}

	protected override void OnOpen()
	{
		okButton.Tap = Close;
	}

	protected override void OnClose()
	{
		isFinished = true;
	}
}
