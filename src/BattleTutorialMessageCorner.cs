/// <summary>
/// A tutorial message anchored by a corner, flipped by right and down.
/// </summary>
public class BattleTutorialMessageCorner : BattleTutorialMessage
{
	public bool right;
	public bool down;

	/// <summary>
	/// Keeps the battle waiting until the message is dismissed or the time is up, then closes it.
	/// </summary>
	public BattleTutorialState WaitTutorial(float seconds)
	{
		return new WaitTutorialState(seconds) { message = this };
	}

	class WaitTutorialState : BattleTutorial.WaitState
	{
		public BattleTutorialMessage message;

		public WaitTutorialState(float seconds) : base(seconds)
		{
		}

		public override bool Update()
		{
			if (message && !message.button.fireAction && !base.Update())
			{
				return false;
			}
			if (message)
			{
				message.Close();
			}
			return true;
		}
	}
}
