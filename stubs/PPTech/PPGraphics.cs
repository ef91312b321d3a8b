// Stand-in for the toolkit's graphics core, platform configuration, gizmos and touch layer: the core
// hands out the scene's camera and the designed screen size; no touches arrive.
using System.Collections.Generic;
using PPTech;
using UnityEngine;

public class PPGraphicsCore : AutoSingletonBehaviour<PPGraphicsCore>
{
	/// <summary>Two pixels per unit; the host may set it.</summary>
	public bool isRetina;

	/// <summary>The designed orthographic size: half of a 768 pixel high screen.</summary>
	public float originalCameraSize = 384f;

	private Camera _camera;

	/// <summary>The scene's main camera, or one made on this object when there is none.</summary>
	public new Camera camera
	{
		get
		{
			if (_camera == null)
			{
				_camera = Camera.main;
			}
			if (_camera == null)
			{
				_camera = gameObject.AddComponent<Camera>();
			}
			return _camera;
		}
	}
}

/// <summary>Receives the touches on a layer; Touches lists this frame's.</summary>
public class PPTouchLayer : MonoBehaviour
{
	public readonly List<PPTouch> Touches = new List<PPTouch>();
}

namespace PPTech
{
	public enum PPTouchState
	{
		Began
	}

	public class PPTouch
	{
		public PPTouchState State;
	}

	/// <summary>Platform tags for picking graphics; the base adds none.</summary>
	public class PPGraphicsConfiguration
	{
		public virtual int CountPlatformTags()
		{
			return 0;
		}

		public virtual void FillPlatformTags(List<string> tags)
		{
		}
	}

	public static class PPGizmos
	{
		/// <summary>An editor drawing aid; nothing to draw here.</summary>
		public static void DrawRect(Rect rect, Vector3 offset, Vector3 scale)
		{
		}
	}
}
