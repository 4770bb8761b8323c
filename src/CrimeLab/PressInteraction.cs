/*
 * Turns UI press and click messages into events and Fire calls. Each is gated by CanInteract and
 * by a serialized flag for touch, hold, release or click.
 */
using UnityEngine;
using System;

namespace CrimeLab
{
	public class PressInteraction : InputInteraction
	{
		private bool m_pressed;
		
		[SerializeField]
		private bool m_fireOnTouch;
		[SerializeField]
		private bool m_fireOnHold;
		[SerializeField]
		private bool m_fireOnRelease;
		[SerializeField]
		private bool m_fireOnClick;
		
		public event Action<bool> Touched;
		public event Action<bool> Released;
		public event Action<bool> Pressing;
		public event Action ForceReleased;
		
		// Use this for initialization
		private void Start ()
		{
			// When interaction turns off, ForceReleased lets listeners drop any ongoing press. The
			// handler is removed in OnDestroy.
			CanInteractChanged += ForceRelease;
		}
		
		private void ForceRelease(bool value)
		{
			if (!value && ForceReleased != null)
			{
				ForceReleased();
			}
		}

		private void OnDestroy()
		{
			CanInteractChanged -= ForceRelease;
		}

		private void OnPress(bool pressed)
		{
			// m_pressed is stored before any CanInteract check. So a press that starts while
			// interaction is off still lets Update act once CanInteract turns true.
			m_pressed = pressed;
			UICamera.MouseOrTouch touch = UICamera.currentTouch;
			if(pressed)
				OnPressDown(touch);
			else
				OnReleaseUp(touch);
		}

		private void OnClick()
		{
			if (m_fireOnClick && CanInteract && m_fireOnClick)
				Fire();
		}

		private void OnPressDown(UICamera.MouseOrTouch touch)
		{
			if (CanInteract)
			{	
				if (Touched != null)
				{
					Touched(CanInteract);
				}

				if (m_fireOnTouch)
				{
					Fire();
				}
			}
		}
		
		private void OnReleaseUp(UICamera.MouseOrTouch touch)
		{
			if (CanInteract)
			{
				if (Released != null)
				{
					Released(CanInteract);
				}
				
				if (m_fireOnRelease)
				{
					Fire();
				}
			}
		}
		
		private void Update()
		{
			// This runs every frame while held, so with m_fireOnHold set, Fire and Pressing repeat
			// once per frame, not once per press.
			if (m_pressed && CanInteract)
			{
				if (Pressing != null)
				{
					Pressing(CanInteract);
				}

				if (m_fireOnHold)
				{
					Fire();
				}
			}
		}
	}
}
