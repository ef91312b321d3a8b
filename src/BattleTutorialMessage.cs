using UnityEngine;

/// <summary>
/// A tutorial text bubble; text may be set right after it is created, and it shows on Start.
/// Tapping it dismisses a message that waits for the user.
/// </summary>
public class BattleTutorialMessage : MonoBehaviour
{
	public PPTextMesh textMesh;
	public PPButtonBase button;
	public string text;

	public bool isVisible { get; private set; }

	void Start()
	{
		textMesh.text = text;
		isVisible = true;
	}

	public void Close()
	{
		Destroy(gameObject);
	}
}
