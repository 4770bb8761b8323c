using System;
using UnityEngine;
using Belviro.SceneCapture;


namespace CrimeLab
{
	/// <summary>
	/// This interaction achieves it interaction through user input.
	/// </summary>
	public class InputInteraction : Interaction, IInteraction, IObjectCapture
	{
		/// <summary>
		/// If the interaction can fire.
		/// </summary>
		public bool CanInteract
		{
			get
			{
				// CanInteract is a counter, not a flag. Each true set adds a request and each
				// false removes one, so two enables need two disables.
				return m_interactionRequests > 0;
			}

			set
			{
				// Each true set adds another CameraMovementBlocker, and each false destroys one
				// found by GetComponent.
				if (m_blockCameraIfCan == true)
				{
					if (this.gameObject != null)
					{
						if (value == true)
						{
							this.gameObject.AddComponent<CameraMovementBlocker>();
						}
						else
						{
							var blocker = this.gameObject.GetComponent<CameraMovementBlocker>();
							if (blocker != null)
								Destroy(blocker);
						}
					}
				}
				
				// Raised with the requested value before the count changes, even when a false
				// leaves the count at zero.
				if (CanInteractChanged != null)
					CanInteractChanged(value);
				
				if (value == true)
					m_interactionRequests++;
				else if (m_interactionRequests > 0)
					m_interactionRequests--;
			}
		}

		/// <summary>
		/// The number of times the interaction has been requested. The interaction can fire only if this value is
		/// greater than 0.
		/// </summary>
		private int m_interactionRequests = 0;
		
		/// <summary>
		/// Occurs when the user has interacted with the target. This is exclusively user driven interaction. This does not watch
		/// for simple taps, but instead events that require extra care such drags and draws.
		/// </summary>
		public static event Action UserInteracted;
		
		/// <summary>
		/// Whether a user tries to interact with this interaction behaviour. Determines whether the user has clicked on an object
		/// that appears to be clickable but actually has been turned off.
		/// </summary>
		[UnityEngine.SerializeField]
		protected bool m_blockCameraIfCan;

		/// <summary>
		/// Occurs whenever CanInteract is set.
		/// </summary>
		public event Action<bool> CanInteractChanged;

		/// <summary>
		/// Notify that user has attempted an interaction.
		/// </summary>
		protected override void BaseEvents()
		{
			if(UserInteracted != null)
				UserInteracted();
		}
		
		private void Awake()
		{
			// Awake adds the first request, so an interaction starts enabled.
			CanInteract = true;
		}
		
		
		/// <summary>
		/// Saves whether the interaction can fire.
		/// </summary>
		/// <param name="saver">The saver for storing state.</param>
		/// <returns>Non-zero to enforce this IObjectCapture's load ordering.</returns>
		public int OnCaptureSave(CaptureWriter saver)
		{
			saver.SaveNative("CanInteract", CanInteract);
			// Zero requests no load ordering.
			return 0;
		}
        
		/// <summary>
		/// Loads whether the interaction can fire.
		/// </summary>
		/// <param name="loader">The loader for retreiving state.</param>
		/// <param name="version">The version to deal with previous formats.</param>
		public void OnCaptureLoad(CaptureReader loader, int version)
		{
			bool canInteract = loader.LoadNative<bool>("CanInteract");
			// Only the boolean is saved. Loading false drops every outstanding request, and
			// loading true from zero leaves exactly one.
			while (CanInteract != canInteract)
				CanInteract = canInteract;
		}
	}
}
