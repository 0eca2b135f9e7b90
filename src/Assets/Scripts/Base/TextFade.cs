/*
 * Fades the alpha of a child TextMesh named text in or out at per-second rates, and can chain a
 * fade with its reverse after a delay. Public calls only set flags. Update moves alpha each frame,
 * clamps it to 0 or 1 and clears the flag once that end is reached.
 */
using UnityEngine;

public class TextFade : MonoBehaviour
{
	public float speedfadein = 0.5f;
	public float speedfadeout = 0.5f;
	public float delay = 0.5f;
	private TextMesh text;
	private bool fadein = false;
	private bool fadeout = false;
	private float a = 0;
	private bool fadeinout = false;
	private bool fadeoutin = false;
	// Use this for initialization
	void Start ()
	{
		text = Base.getChildObjectByName (gameObject, "text").GetComponent<TextMesh> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (fadein)
		{
			a = text.color.a + speedfadein * Time.deltaTime;
			a = a > 1 ? 1 : a;
			text.color = new Color (text.color.r, text.color.g, text.color.b, a);
			if (text.color.a == 1)
			{
				fadein = false; 
			}
		}

		if (fadeout)
		{
			a = text.color.a - speedfadeout * Time.deltaTime;
			a = a < 0 ? 0 : a;
			text.color = new Color (text.color.r, text.color.g, text.color.b, a);
			if (text.color.a == 0)
			{
				fadeout = false;
			}
		}

		// Once fade-in ends, fade-out starts after delay; e.g. at speed 0.5 from alpha 0, fade-in
		// takes 2 seconds.
		if (fadeinout && !fadein)
		{
			fadeinout = false;
			Invoke ("FadeOutActive", delay);
		}

		if (fadeoutin && !fadeout)
		{
			fadeoutin = false;
			Invoke ("FadeInActive", delay);
		}
	}

	public void FadeTextIn()
	{
		// Ignored while fading out, so the two fades never run together.
		if (!fadeout)
			fadein = true;
	}

	public void FadeTextOut()
	{
		if (!fadein)
			fadeout = true;
	}

	public void FadeTextInOut()
	{
		fadein = true;
		fadeinout = true;
	}

	public void FadeTextOutIn()
	{
		fadeout = true;
		fadeoutin = true;
	}

	void FadeInActive()
	{
		fadein = true;
	}

	void FadeOutActive()
	{
		fadeout = true;
	}

	public void SetText(string newtext)
	{
		// Looks the child up again, so SetText also works before Start has run.
		text = Base.getChildObjectByName (gameObject, "text").GetComponent<TextMesh> ();
		text.text = newtext;
	}
}
