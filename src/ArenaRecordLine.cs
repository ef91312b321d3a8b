/*
 * One row of the arena record list: place number, title and score texts, fade control, and a flag
 * for the player's own record.
 */
using System;
using UnityEngine;

public class ArenaRecordLine : MonoBehaviour
{
	public Boolean isMyRecord
	{
		get;
		set;
	}

	public Int32 number;

	public PPTextMesh title;
	public PPTextMesh score;

	public PPOpacityController opacityController;
}
