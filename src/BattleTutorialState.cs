/// <summary>
/// One step of a battle tutorial.
/// </summary>
public abstract class BattleTutorialState
{
	/// <summary>
	/// Returns true to keep the battle waiting in this phase; done ends this step.
	/// </summary>
	public abstract bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done);

	/// <summary>
	/// Polled once a frame; true ends this step without a phase.
	/// </summary>
	public virtual bool Update()
	{
		return false;
	}
}
