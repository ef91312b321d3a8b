using System.Collections;

/// <summary>
/// One step of the battle flow, run to its end as a coroutine by the scene.
/// </summary>
public abstract class BattleStateBase
{
	public BattleScene scene
	{
		get { return BattleScene.current; }
	}

	public abstract IEnumerator Logic();
}
