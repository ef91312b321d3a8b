// Stand-in for the toolkit's sprites, bundles, backgrounds, opacity controllers and particles: no art
// is drawn; they keep the sprite names, bundles, opacity and sizes the code sets, for the host to read.
using System;
using UnityEngine;

public class PPSprite : MonoBehaviour
{
	public PPSpriteBundle spriteBundle;

	public string startSprite;

	public float startOpacity = 1f;

	public Vector2 startScale = new Vector2(1f, 1f);

	public Vector2 offset;

	/// <summary>The drawn size in local units before scale; blank art has none unless the host sets it.</summary>
	public Vector2 size;

	/// <summary>Parent controller whose opacity this sprite follows.</summary>
	public PPOpacityController opacityController;

	private string _sprite;

	private bool _played;

	private float _opacity;

	private bool _opacitySet;

	private Vector2 _scale;

	private bool _scaleSet;

	/// <summary>The sprite shown: the last one played, else startSprite; "" shows nothing.</summary>
	public string spriteName
	{
		get { return _played ? _sprite : startSprite; }
	}

	public float opacity
	{
		get { return _opacitySet ? _opacity : startOpacity; }
		set
		{
			_opacity = value;
			_opacitySet = true;
		}
	}

	/// <summary>May be negative to mirror the sprite.</summary>
	public Vector2 scale
	{
		get { return _scaleSet ? _scale : startScale; }
		set
		{
			_scale = value;
			_scaleSet = true;
		}
	}

	public void Play(string sprite)
	{
		_sprite = sprite;
		_played = true;
	}

	public void ChangeBundle(PPSpriteBundle bundle)
	{
		spriteBundle = bundle;
	}

	/// <summary>The drawn area around offset, relative to the object's position.</summary>
	public Rect GetSpriteArea()
	{
		Vector2 s = scale;
		float w = size.x * s.x, h = size.y * s.y;
		return new Rect(offset.x - 0.5f * w, offset.y - 0.5f * h, w, h);
	}
}

/// <summary>A set of sprites; loading is instant, so Preload and RequireUnload have nothing to do.</summary>
public class PPSpriteBundle : MonoBehaviour
{
	public void Preload()
	{
	}

	public void RequireUnload()
	{
	}
}

public class PPTextureBundle : MonoBehaviour
{
}

/// <summary>Names the bundle ("@field") an inspector lists sprite names from; nothing at run time.</summary>
public class PPSpritePropertyAttribute : PropertyAttribute
{
	public PPSpritePropertyAttribute(string bundle)
	{
	}
}

public class PPBackgroundArea : MonoBehaviour
{
	/// <summary>UV crop of the texture; a field so callers can adjust its parts.</summary>
	public Rect uvArea;

	public Vector2 size;

	public Vector2 backgroundSize;

	public float opacity = 1f;

	public void RequireUnload()
	{
	}
}

/// <summary>Fades what it controls; the effective opacity is its own times its parent's.</summary>
public class PPOpacityController : MonoBehaviour
{
	public PPOpacityController opacityController;

	[SerializeField]
	private float _opacity = 1f;

	/// <summary>This controller's own opacity, clamped to 0..1.</summary>
	public float opacity
	{
		get { return _opacity; }
		set { _opacity = Math.Max(0f, Math.Min(1f, value)); }
	}

	public float totalOpacity
	{
		get { return opacityController != null ? _opacity * opacityController.totalOpacity : _opacity; }
	}
}

public class ParticleReference : MonoBehaviour
{
	public bool isPlaying;

	public void Play()
	{
		isPlaying = true;
	}

	public void Stop()
	{
		isPlaying = false;
	}

	public void Clear()
	{
	}
}
