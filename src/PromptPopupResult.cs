/// <summary>
/// Answer of a PromptPopup; None until the player answers.
/// </summary>
public enum PromptPopupResult
{
	None,
	Yes,
	No
}
