// Stand-in for the toolkit's text components: PPTextMesh keeps its text in the engine's TextMesh on
// the same object, with the colour and opacity the code sets and bounds sized by the text; PPTextLabel
// holds nothing.
using System;
using UnityEngine;

public class PPTextMesh : MonoBehaviour
{
	public Color color;

	public float opacity = 1f;

	public TextMesh textMesh
	{
		get
		{
			TextMesh t = GetComponent<TextMesh>();
			return t != null ? t : gameObject.AddComponent<TextMesh>();
		}
	}

	public string text
	{
		get { return textMesh.text; }
		set { textMesh.text = value; }
	}

	public void Initialize()
	{
	}

	/// <summary>Bounds of the current text, kept up to date: a character is characterSize wide and
	/// a line characterSize high, the left edge at the object's x.</summary>
	public Renderer renderer
	{
		get
		{
			Renderer r = GetComponent<Renderer>();
			if (r == null)
			{
				r = gameObject.AddComponent<Renderer>();
			}
			TextMesh t = textMesh;
			string[] lines = (t.text ?? "").Split('\n');
			int width = 0;
			foreach (string line in lines)
			{
				width = Math.Max(width, line.Length);
			}
			Vector3 size = new Vector3(width * t.characterSize, lines.Length * t.characterSize, 0f);
			r.bounds = new Bounds(transform.position + new Vector3(0.5f * size.x, 0f, 0f), size);
			return r;
		}
	}
}

public class PPTextLabel : MonoBehaviour
{
}
