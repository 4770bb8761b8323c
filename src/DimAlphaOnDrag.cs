/*
 * Fades a panel toward m_minAlpha while this object is pressed and back to full on release, using
 * alpha tweens that destroy themselves when finished. Each new fade first removes the opposite
 * one.
 */
using UnityEngine;

public class DimAlphaOnDrag : MonoBehaviour 
{
	[SerializeField] UIPanel	m_panel;
	public float				m_minAlpha	= 0.6f;
	TweenAlpha					oneToZero;
	TweenAlpha					zeroToOne;

	void OnPress(bool pressed)
	{
		if(pressed)
		{
			if(zeroToOne)	Destroy(zeroToOne);

			oneToZero			= m_panel.gameObject.AddComponent<TweenAlpha>();
			oneToZero.from		= m_panel.alpha;
			oneToZero.to		= m_minAlpha;
			oneToZero.duration	= 0.3f;
			oneToZero.method	= UITweener.Method.EaseIn;
			oneToZero.style		= UITweener.Style.Once;
			oneToZero.onFinished.Add(new EventDelegate(() => { Destroy(oneToZero); }));
		}
		else
		{
			if(oneToZero)	Destroy(oneToZero);

			zeroToOne			= m_panel.gameObject.AddComponent<TweenAlpha>();
			// Starting from the current alpha lets an interrupted fade continue smoothly. For
			// example, released at 0.8, the panel eases from 0.8 to 1 over 0.3 seconds.
			zeroToOne.from		= m_panel.alpha;
			zeroToOne.to		= 1;
			zeroToOne.duration	= 0.3f;
			zeroToOne.method	= UITweener.Method.EaseIn;
			zeroToOne.style		= UITweener.Style.Once;
			zeroToOne.onFinished.Add(new EventDelegate(() => { Destroy(zeroToOne);}));
		}
	}
}
