/*
 * Full-screen loading overlay that lives across scene changes. The static helpers instantiate the
 * current product's loader prefab and record the level to load. The FinishLoading variants reuse a
 * loader already in the scene or create one that starts fully opaque. Start fades the overlay in
 * unless finishLoading is set, then loads the level through ProductsManager and sets started. Hide
 * waits for started, unloads assets, fades out and destroys the object.
 */
using System;
using System.Collections;
using Braveland.GameData;
using UnityEngine;
using Utilities = PPTech.Utilities;

public class Loader : MonoBehaviour
{
	public PPOpacityController opacityController;

	public PPBackgroundArea background;

	public PPSprite image;

	public PPSpriteBundle spriteBundle;

	public new Camera camera;
	
	private static readonly string[] images =
	{
		"farmer",
		"magician",
		"robber",
		"ogrr",
		"swordman",
	};

	private string levelToLoad;

	private bool finishLoading;

	private bool hiding;

	private bool started;

	/// <summary>
	/// finishLoading stays false, so Start runs the fade-in before loading.
	/// </summary>
	public static void LoadLevel(string levelName)
	{
		UnityEngine.Object prefab = Resources.Load(ProductsManager.CurrentProduct.LoaderPath);
		GameObject loaderObject = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
		Loader loader = loaderObject.GetComponent<Loader>();
		loader.levelToLoad = levelName;
	}

	public static LoaderMain LoadMain(string levelName)
	{
		UnityEngine.Object prefab = Resources.Load(ProductsManager.CurrentProduct.MainLoaderPath);
		GameObject loaderObject = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
		Loader loader = loaderObject.GetComponent<Loader>();
		loader.finishLoading = false;
		loader.levelToLoad = levelName;
		return loader.GetComponent<LoaderMain>();
	}

	/// <summary>
	/// A loader found in the scene keeps its own flags. A new one starts opaque and, having no
	/// level, loads nothing.
	/// </summary>
	public static Loader FinishLoading()
	{
		Loader loader = (Loader)FindObjectOfType(typeof(Loader));
		if (loader == null)
		{
			UnityEngine.Object prefab = Resources.Load(ProductsManager.CurrentProduct.LoaderPath);
			GameObject loaderObject = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
			loader = loaderObject.GetComponent<Loader>();
			loader.finishLoading = true;
		}

		return loader;
	}

	public static LoaderMain FinishLoadingMain()
	{
		LoaderMain loader = (LoaderMain)FindObjectOfType(typeof(LoaderMain));
		if (loader == null)
		{
			UnityEngine.Object prefab = Resources.Load(ProductsManager.CurrentProduct.MainLoaderPath);
			GameObject loaderObject = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
			loader = loaderObject.GetComponent<LoaderMain>();
			loader.finishLoading = true;
		}

		return loader;
	}

	public YieldInstruction Hide()
	{
		// Starts the coroutine by name, so renaming DoHide would break this call without a compile
		// error.
		return StartCoroutine("DoHide");
	}

	private void Awake()
	{
		// Half the screen height gives one world unit per pixel; retina halves it again. For
		// example, a 1536-pixel retina screen gives 384.
		float orthographicSize = 0.5f * Screen.height;
		if (PPGraphicsCore.current.isRetina)
		{
			orthographicSize *= 0.5f;
		}

		// Scales the image and its position by the size change. Camera size 320 changing to 384
		// gives a factor of 1.2.
		if (image != null && !Mathf.Approximately(camera.orthographicSize, orthographicSize))
		{
			float factor = orthographicSize / camera.orthographicSize;
			Transform t = image.transform;
			t.localScale = new Vector3(factor, factor, 1);
			Vector3 pos = t.position;
			pos.x *= factor;
			pos.y *= factor;
			t.position = pos;
		}

		ConfigureBackground(orthographicSize);
		camera.orthographicSize = orthographicSize;

		if (image != null)
		{
			image.startSprite = images[UnityEngine.Random.Range(0, images.Length)];
		}
	}

	protected virtual void ConfigureBackground(float newSize)
	{
		float height = 1;
		// When camera.aspect equals the constant, width is 1 and the whole texture is shown. A
		// narrower aspect crops a centered strip.
		float width = camera.aspect / 1.7760416f;

		background.uvArea = new Rect(0.5f * (1 - width), 0.5f * (1 - height), width, height);
		background.size = new Vector2(2 * newSize * camera.aspect, 2 * newSize);

		// kx is the UV width per world unit. Widening uvArea by kx on each side matches the two
		// extra units added to size below, so the border shows matching texture.
		float kx = background.uvArea.width / background.size.x;
		background.uvArea.x -= kx;
		background.uvArea.width += 2 * kx;
		float ky = background.uvArea.height / background.size.y;
		background.uvArea.y -= ky;
		background.uvArea.height += 2 * ky;

		background.size.x += 2.0f;
		background.size.y += 2.0f;
	}

	private IEnumerator Start()
	{
		// Keeps the overlay alive through the level load so it can cover the switch and fade out
		// afterward.
		DontDestroyOnLoad(gameObject);
		if (finishLoading)
		{
			background.opacity = 1;
			opacityController.opacity = 1;

			if (!string.IsNullOrEmpty(levelToLoad))
			{
				yield return null;
				ProductsManager.LoadLevel(levelToLoad);
			}

			started = true;
		}
		else
		{
			// ** FPS **
			int counter = 0;
			// Loops one frame at a time for as long as Utilities.WaitFps keeps returning true.
			while (Utilities.WaitFps(ref counter))
			{
				yield return null;
			}

			float time = 0.0f;
			opacityController.opacity = 0;
			// The background goes from 0 to 1 over 0.3 s. The overlay starts at 0.05 s and reaches
			// 1 at 0.3 s; at 0.175 s the background is about 0.58 and the overlay 0.5. Both are
			// set to 1 after the loop.
			while (time < 0.3f)
			{
				background.opacity = time / 0.3f;
				if (time > 0.05f)
				{
					opacityController.opacity = (time - 0.05f) / 0.25f;
					if (time >= 0.3f)
					{
						opacityController.opacity = 1;
					}
				}

				yield return null;
				time += Time.deltaTime;
			}

			background.opacity = 1;
			opacityController.opacity = 1;

			if (!string.IsNullOrEmpty(levelToLoad))
			{
				ProductsManager.LoadLevel(levelToLoad);
			}
			else
			{
				Debug.LogWarning("No level to load");
			}

			// Lets a waiting DoHide continue.
			started = true;
		}
	}

	// ReSharper disable once UnusedMember.Local
	private IEnumerator DoHide()
	{
		// A second Hide call ends immediately while the first is still running.
		if (hiding)
		{
			yield break;
		}

		hiding = true;

		// Keeps the fade-out from starting before Start has begun the level load.
		while (!started)
		{
			yield return null;
		}

		// ** FPS **
		int counter = 0;
		if (spriteBundle != null)
		{
			spriteBundle.RequireUnload();
		}

		background.RequireUnload();
		yield return Resources.UnloadUnusedAssets();

		GC.Collect();
		
		yield return null;

		// ** FPS **
		while (Utilities.WaitFps(ref counter))
		{
			yield return null;
		}

		// Over 0.4 s the background goes from 1 to 0. The overlay starts at 0.75 and falls to 0 at
		// 0.1 s; at 0.3 s the background is 0.75 and the overlay 0.5.
		float time = 0.4f;
		while (time > 0)
		{
			background.opacity = time / 0.4f;
			if (time > 0.1f)
			{
				opacityController.opacity = (time - 0.1f) / 0.4f;
			}

			yield return null;
			time -= Time.deltaTime;
		}

		// The last frame of the loop may leave values just above zero, so both are set to 0 before
		// the object is destroyed.
		opacityController.opacity = 0;
		background.opacity = 0;
		Destroy(gameObject);
	}
}
