using System.Collections;
using UnityEngine;

/// <summary>
/// Battle hooks placed in a battle scene, run in priority order; a hook may return null when
/// there is nothing to wait for.
/// </summary>
public abstract class BattleSceneScript : MonoBehaviour
{
	public virtual int priority
	{
		get { return 0; }
	}

	protected virtual IEnumerator OnConfigureBattleResult()
	{
		return null;
	}

	protected virtual IEnumerator OnWin()
	{
		return null;
	}

	public IEnumerator ConfigureBattleResult()
	{
		return OnConfigureBattleResult();
	}

	public IEnumerator Win()
	{
		return OnWin();
	}

	public virtual IEnumerator OnCreatureMoved(CreatureStack stack)
	{
		return null;
	}
}
