/*
 * Base tooltip that wraps its text, fades in once texture loading ends, and on Close fades out and
 * destroys itself. _state moves from 0 (not started) to 1 (appearing), 2 (shown) and 3 (closed);
 * Close before Start destroys at once, and Close while appearing stops the fade-in first. When
 * loading ends, the camera found last-to-first in allCameras whose culling mask includes the
 * object's layer is passed to ConfigureLayout, which mirrors sprite and text when the sprite comes
 * within 10 units of a view edge. Subclasses can change Configure, Cleanup, ConfigureLayout,
 * Invert and InvertContent.
 */
using PPTech;
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Base class for tooltips.
/// </summary>
public class Tooltip : MonoBehaviour
{
	private const float AppearTime = 0.3f;

	[NonSerialized]
	public string text;

	[SerializeField]
	protected PPOpacityController opacityController;

	[SerializeField]
	protected PPTextMesh textMesh;

	/// <summary>
	/// 0 before Start, 1 while fading in, 2 fully shown, 3 closed.
	/// </summary>
	private int _state;

	public bool isVisible
	{
		get;
		private set;
	}
	private void Start() 
	{
		// Close may run before Start; the object is then already being destroyed and nothing is
		// set up.
		if(_state == 3) // Already closed
		{
			return;
		}

		Configure();

		// Starting at 0 makes the fade-in begin invisible.
		opacityController.opacity = 0f;

		StartCoroutine("AppearCoroutine");
	}

	protected virtual void Configure()
	{
		textMesh.text = PPText.Wrap(text, 30);
	}

	public void Close()
	{
		if(_state == 3) // Already closed
		{
			return;
		}

		// Before Start no coroutine has run and nothing is visible, so the object is destroyed
		// without a fade.
		if(_state == 0)
		{
			_state = 3;
			Destroy(gameObject);
			return;
		}

		if(_state == 1)
		{
			StopCoroutine("AppearCoroutine");
		}

		Cleanup();

		// Set before fading out so any further Close returns at once.
		_state = 3;

		StartCoroutine("DisappearCoroutine");
	}

	protected virtual void Cleanup()
	{
	}

	private System.Collections.IEnumerator AppearCoroutine() 
	{
		_state = 1;

		do
		{
			yield return null;
		}
		while(GlobalSingleton<PPTextureManager>.current.isLoading);

		{
			// Find camera with UI, which sees our tooltip
			Camera[] cameras = Camera.allCameras;
			GameObject go = gameObject;
			for(int i = cameras.Length - 1; i >= 0; i--)
			{
				// The camera sees this GameObject
				if((cameras[i].cullingMask & (1 << go.layer)) != 0)
				{
					ConfigureLayout(cameras[i]);
					break;
				}
			}
		}
		
		// Appear with opacity 0 to 1
		while(opacityController.opacity < 1f)
		{
			yield return null;

			// With AppearTime 0.3 at 60 frames per second each frame adds about 0.056, reaching
			// full opacity after about 18 frames; the last step can pass 1.
			opacityController.opacity += Time.deltaTime / AppearTime;
		}

		isVisible = true;
		_state = 2;
	}

	protected virtual void ConfigureLayout(Camera camera)
	{
		PPSprite sprite = GetComponent<PPSprite>();
		Rect area = sprite.GetSpriteArea();

		// Half the orthographic view width in world units; e.g. size 320 and aspect 1.5 give 480,
		// so an edge past 470 or -470 triggers a horizontal flip.
		float maxX = camera.orthographicSize * camera.aspect;
		bool invertX = false;
		bool invertY = false;
		
		Vector3 pos = transform.position;

		if(pos.x + area.xMax >= maxX - 10f || pos.x + area.xMin <= -maxX + 10f)
		{
			invertX = true;
		}

		float maxY = camera.orthographicSize;
		if(pos.y + area.yMax >= maxY - 10f || pos.y + area.yMin <= -maxY + 10f)
		{
			invertY = true;
		}

		if(invertX || invertY)
		{
			Invert(invertX, invertY);
		}
	}

	/// <summary>
	/// Offset is negated with scale so the sprite mirrors around its transform rather than
	/// shifting.
	/// </summary>
	protected virtual void Invert(bool invertX, bool invertY)
	{		
		PPSprite sprite = GetComponent<PPSprite>();

		if(invertX)
		{
			// Scale
			{
				Vector2 v = sprite.scale;
				v.x = -v.x;
				sprite.scale = v;
			}
			
			// Offset
			{
				Vector2 v = sprite.offset;
				v.x = -v.x;
				sprite.offset = v;
			}
		}

		if(invertY)
		{
			// Scale
			{
				Vector2 v = sprite.scale;
				v.y = -v.y;
				sprite.scale = v;
			}

			// Offset
			{
				Vector2 v = sprite.offset;
				v.y = -v.y;
				sprite.offset = v;
			}
		}

		InvertContent(invertX, invertY);
	}

	protected virtual void InvertContent(bool invertX, bool invertY)
	{
		if(invertX)
		{
			Transform t = textMesh.transform;
			Vector3 pos = t.localPosition;
			pos.x = -pos.x;
			t.localPosition = pos;
		}

		if(invertY)
		{
			Transform t = textMesh.transform;
			Vector3 pos = t.localPosition;
			pos.y = -pos.y;
			t.localPosition = pos;
		}
	}

	private System.Collections.IEnumerator DisappearCoroutine() 
	{
		// Cleared at the start of the fade-out, before the object is destroyed.
		isVisible = false;
		
		// Disappear with opacity 1 to 0
		while(opacityController.opacity > 0f)
		{
			yield return null;

			opacityController.opacity -= Time.deltaTime / AppearTime;
		}

		Destroy(gameObject);
	}
}
