using System.Collections;
using Braveland.GameData;
using UnityEngine;

/// <summary>
/// Base of the modal popups. Start configures the popup and fades it in, then it opens; Close fades it
/// out and destroys it. popupsCount counts the popups from activation until destruction.
/// </summary>
public class Popup : MonoBehaviour
{
	private const float FadeTime = 0.3f;

	public PPOpacityController opacityController;

	/// <summary>
	/// Catches the touches aimed at this popup, so nothing below it receives them.
	/// </summary>
	public PPTouchLayer touchLayer;

	private bool _closing;

	public static int popupsCount { get; private set; }

	/// <summary>
	/// True from the end of the appear animation until closing starts.
	/// </summary>
	public bool isReady { get; private set; }

	/// <summary>
	/// Instantiates the product's prefab "Prefabs/name" at (0, 0, z).
	/// </summary>
	protected static T Load<T>(string prefabName, float z) where T : Popup
	{
		Object prefab = Resources.Load(ProductsManager.CurrentProduct.Path + "Prefabs/" + prefabName);
		return ((GameObject)Instantiate(prefab, new Vector3(0, 0, z), Quaternion.identity)).GetComponent<T>();
	}

	protected virtual void OnConfigure()
	{}

	protected virtual void OnOpen()
	{}

	protected virtual void OnClose()
	{}

	protected virtual void OnDestroy()
	{
		popupsCount--;
	}

	/// <summary>
	/// Can be called more than once; only the first call closes.
	/// </summary>
	public void Close(PPButtonBase button)
	{
		if (_closing)
		{
			return;
		}

		_closing = true;
		isReady = false;
		OnClose();
		StartCoroutine(FadeOut());
	}

	private void Awake()
	{
		popupsCount++;
	}

	/// <summary>
	/// Runs after the creator's own code, so fields set right after activation are configured too.
	/// </summary>
	private IEnumerator Start()
	{
		OnConfigure();
		for (float time = 0; time < FadeTime && !_closing; time += Time.deltaTime)
		{
			SetOpacity(time / FadeTime);
			yield return null;
		}

		if (_closing)
		{
			yield break;
		}

		SetOpacity(1);
		isReady = true;
		OnOpen();
	}

	private IEnumerator FadeOut()
	{
		float opacity = opacityController ? opacityController.opacity : 1;
		while (opacity > 0)
		{
			opacity -= Time.deltaTime / FadeTime;
			SetOpacity(opacity);
			yield return null;
		}

		Destroy(gameObject);
	}

	private void SetOpacity(float opacity)
	{
		if (opacityController)
		{
			opacityController.opacity = Mathf.Clamp01(opacity);
		}
	}
}
