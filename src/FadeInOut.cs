using UnityEngine;
using System;

public class FadeInOut : MonoBehaviour
{
	public float _fadeTime = 1.0f;

	public int _drawDepth = -1000; //the texture's order in the draw hierarchy, a low number means it renders on top

	private float _alpha = 1.0f;
	public  Texture2D _fadeOutTexture;

	private int _fadeDirection = -1;

	private float _fadeSpeed;
	
	private bool _fadeIsActive;

	public Action _fadeInComplete;
	public Action _fadeOutComplete;

	void Start() 
	{
		_alpha = 0.0f;
		
		// With _fadeTime 1, alpha moves 1.0 per second; 0.5 gives 2.0.
		_fadeSpeed = 1.0f/_fadeTime;
		
		FadeIn();

		// FadeIn sets direction -1; clearing the flag afterwards leaves the screen clear with no
		// fade running.
		_fadeIsActive = false;
	}

	void Update()
	{
		if (_fadeIsActive)
		{
			_alpha += _fadeDirection * _fadeSpeed * Time.deltaTime;

			_alpha = Mathf.Clamp01(_alpha);
		}

		if (_fadeIsActive)
		{
			// Exact comparisons hold because Clamp01 pins alpha to 0 or 1 at the ends.
			if (_alpha == 1)
			{
				_fadeIsActive = false;
				if (_fadeOutComplete != null)
					_fadeOutComplete();
			}
			else if (_alpha == 0)
			{
				_fadeIsActive = false;
				
				if (_fadeInComplete != null)
					_fadeInComplete();
			}
		}
	}

	void OnGUI()
	{
		Color c = GUI.color;

		Color col = new Color( c.r, GUI.color.g, GUI.color.b, _alpha );

		// set the alpha value
		GUI.color = col;
		// make sure that all subsequent drawn GUI elements are drawn at the lowest depth so far
		GUI.depth = _drawDepth;
		// make a full-screen background box and apply the fade texture
		GUI.DrawTexture( new Rect(0,0, Screen.width, Screen.height ), _fadeOutTexture );
	}

	public void FadeIn()
	{
		_fadeDirection = -1;
		_fadeIsActive = true;
	}

	/// <summary>
	/// Invoke finds StartFadeOut by name, so renaming it breaks delayed fades.
	/// </summary>
	public void FadeOut(float startDelay = 0.0f)
	{
		if (startDelay == 0)
		{
			StartFadeOut();
		}
		else
			Invoke("StartFadeOut", startDelay);
	}

	public void StartFadeOut()
	{
		_fadeDirection = 1;
		_fadeIsActive = true;
	}

	public void Reset()
	{
		_alpha = 0.0f;
		
		_fadeSpeed = 1.0f/_fadeTime;

		_fadeIsActive = false;
	}

	public void FadeFullyOn()
	{
		_alpha = 1.0f;
		_fadeIsActive = false;
	}
}
