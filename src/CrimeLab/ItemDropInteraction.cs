using System;
using UnityEngine;
using Belviro.SceneCapture;


namespace CrimeLab
{
	/// <summary>
	/// This interaction behaviour extends InputInteraction and therefore inherits the Interaction class
	/// and provides generic behaviours for describing the concept that when the user drops some
	/// designated item, there is a response behaviour.
	/// </summary>
	public class ItemDropInteraction : InputInteraction, IObjectCapture
	{
		/// <summary>
		/// Handles an item being dropped on this interaction.
		/// </summary>
		/// <param name="item">The item that was dropped.</param>
		/// <returns>True if the correct item was dropped and any condition is met.</returns>
		public bool Dropped(InventoryItem item)
		{
			Belviro.Logging.Log("ItemDropInteraction: Dropped");
			
			// Computed before the CanInteract check. IsCorrectItem is also false when disabled, so
			// a disabled drop is logged as incorrect.
			bool isCorrect = IsCorrectItem(item);
			
			 

			// If this is not null, there is a conditional in play. Determines what notification is sent.
			var conditionState = InventoryItemConditionState.NoInteraction;
			
			// The interaction is disabled.
			if (CanInteract == false)
			{
				Belviro.Logging.Log("ItemDropInteraction: CanInteract == false");
				// No notifications fire and neither Correct nor Incorrect runs for a disabled
				// interaction.
				InventoryItemTelemetry.LogItemUsed(item, m_correctItem, isCorrect, false, conditionState);
				return false;
			}

			#region telemetry
			// The item is the correct item.
			if (isCorrect)
			{
				// Notifications and telemetry run before Correct or Incorrect, so listeners see
				// them before any Fire.
				if (CorrectItem != null)
					CorrectItem();

				if (m_hasCondition)
				{
					// m_hasCondition is set only in Init when m_isConditionMet is non-null, so the
					// property is present here.
					if (m_isConditionMet.Value == true)
					{
						conditionState = InventoryItemConditionState.ConditionTrueAndCorrectItem;
						if (ConditionTrueAndCorrectItem != null)
							ConditionTrueAndCorrectItem();
					}
					else
					{
						conditionState = InventoryItemConditionState.ConditionFalseAndCorrectItem;
						if (ConditionFalseAndCorrectItem != null)
							ConditionFalseAndCorrectItem();
					}
				}
				else
				{
					conditionState = InventoryItemConditionState.NoCondition;
				}
			}
			
			// The item is not the correct items
			else
			{
				// Incorrect notification.
				if (m_correctItem != null && m_correctItem.m_isAKey == true && item.m_isAKey == true)
				{
					// notify that an unintended key, as opposed to just an incorrect item was dropped.
					if(IsKeyAndDroppedWrongKey != null)
						IsKeyAndDroppedWrongKey();
				}
				else
				{
					// notify that an incorrect item was dropped.
					if (IncorrectItem != null)
						IncorrectItem();
				}
				
				

				if (m_hasCondition)
				{
					if (m_isConditionMet.Value == true)
					{
						conditionState = InventoryItemConditionState.ConditionTrueAndIncorrectItem;
						if (ConditionTrueAndIncorrectItem != null)
							ConditionTrueAndIncorrectItem();
					}
					else
					{
						conditionState = InventoryItemConditionState.ConditionFalseAndIncorrectItem;
						if (ConditionFalseAndIncorrectItem != null)
							ConditionFalseAndIncorrectItem();
					}
				}
				else
				{
					conditionState = InventoryItemConditionState.NoCondition;
				}
			}

			InventoryItemTelemetry.LogItemUsed(item, m_correctItem, isCorrect, true, conditionState);
			#endregion


			if (isCorrect)
				Correct();
			else if (!isCorrect)
				Incorrect();
			
			// If the object is the dummy drop interaction or the condition has not been met, return false.
			// Otherwise, return whether the item was correct or not.
			if (m_isDummyDrop  || (m_hasCondition && !m_isConditionMet.Value))
			{
				return false;
			}
			
			return isCorrect;
		}

		/// <summary>
		/// Determines if the item being dragged is the target/correct interactive item.
		/// </summary>
		/// <param name="itemOver">The item being dragged over this interaction.</param>
		/// <returns>True if it is the correct interaction item, false otherwise.</returns>
		public bool IsCorrectItem(InventoryItem itemOver)
		{
			// A disabled interaction never counts any item as correct.
			if (m_correctItem == null || CanInteract == false)
			{
				return false;
			}
			
			return (m_correctItem == itemOver);
		}
		

		#region Callbacks
		// Notification.

		/// <summary>
		/// Indicates if the item dropped is the correct interactive item.
		/// </summary>
		public event Action CorrectItem;
		
		/// <summary>
		/// Indicates if the item dropped is not the correct interactive item, but
		/// drop interaction is enabled.
		/// </summary>
		public event Action IncorrectItem;
		
		/// <summary>
		/// Indicates if the item dropped is correct and the condition is false.
		/// </summary>
		public event Action ConditionFalseAndCorrectItem;
		
		/// <summary>
		/// Indicates if the item dropped is not correct and the condition is false.
		/// </summary>
		public event Action ConditionFalseAndIncorrectItem;
		
		/// <summary>
		/// Indicates if the item dropped is correct and the condition is true.
		/// </summary>
		public event Action ConditionTrueAndCorrectItem;
		
		/// <summary>
		/// Indicates if the item dropped is not correct and the condition is true.
		/// </summary>
		public event Action ConditionTrueAndIncorrectItem;
		
		/// <summary>
		/// Indicates if the item dropped is a key and the item that needs to be dragged on is not the correct key.
		/// E.g. Using a red key to unlock a red gate, or using a blue key to unlock a red gate.
		/// </summary>
		public event Action IsKeyAndDroppedWrongKey;
		
		
		#endregion
		
		

		/// <summary>
		/// References the object which will be set active when the correct for is finally used.
		/// </summary>
		public GameObject ObjectToSetActive
		{
			get
			{
				return m_setActiveOnCorrect;
			}
		}

		#region behaviour setup
		// How does this interaction fire? Either always, or on correct?
		public enum FireOptions
		{
			FIRE_ON_CORRECT,
			FIRE_ON_INCORRECT,
			FIRE_ALWAYS,
			NEVER_FIRE
		}
		
		// Fire the interaction conditions.
		[SerializeField]
		private FireOptions m_fireInteractionWhen;
		
		// This is the condition which must be met before an interaction is fired.
		[SerializeField]
		private BooleanPropertyBase m_isConditionMet;
		
		
		// Object to make active when the correct item is dropped.
		[SerializeField]
        private GameObject m_setActiveOnCorrect;
		
		// The item that represents a correct, i.e. good-to-go.
		[SerializeField]
        private InventoryItem m_correctItem;
		
		// Determines if this an item drop which is not correct but appears to be so.
		[SerializeField]
		private bool m_isDummyDrop;

		// Determines if a condition is involved for dropping.
		private bool m_hasCondition = false;
		
		// Default for condition if on exists.
		private bool m_conditionMet = false;


		private void Awake()
		{
			// The object starts inactive, so it shows only after a correct drop or a restored
			// save.
			DisableCorrectObjects();
		}

        /// <summary>
        /// Setup the initial state.
        /// </summary>
        protected virtual void Start()
        {
			Init();
			
			// Need to go stright to correct to set active objects.
			m_fireBaseEventsWhenDisabled = true;
        }
		
		protected void Init()
		{
			// Default to true in case no property exists
			m_conditionMet = true;
			
			// Set up the condition.
			if (m_isConditionMet != null)
			{
				// m_conditionMet mirrors the property. Dropped reads the property directly, while
				// Correct and Incorrect use this cached copy.
				m_conditionMet = m_isConditionMet.Value;
				
				m_isConditionMet.Changed += () =>
				{
					m_conditionMet = m_isConditionMet.Value;
				};
				
				m_hasCondition = true;
			}
		}

        /// <summary>
        /// Disables the object set active on correct.
        /// </summary>
		protected virtual void DisableCorrectObjects()
		{
			if(m_setActiveOnCorrect != null)
				m_setActiveOnCorrect.SetActive(false);
		}

        /// <summary>
        /// Enables the object set active on correct.
        /// </summary>
		protected virtual void EnableCorrectObjects()
		{
			if(m_setActiveOnCorrect != null)
				m_setActiveOnCorrect.SetActive(true);
		}

        
        /// <summary>
        /// This is what happens when the user drops the correct item.
        /// </summary>
        private void Correct()
        {
	        // FIRE_ALWAYS fires on both correct and incorrect drops; NEVER_FIRE matches neither
	        // branch here nor in Incorrect.
	        if (this.m_fireInteractionWhen == FireOptions.FIRE_ON_CORRECT
	            || this.m_fireInteractionWhen == FireOptions.FIRE_ALWAYS)
	        {
		        Fire();
	        }

        	// If there is a condition involved, and the condition has been met, then whether this is a key or not, enable
        	// the target interaction.
	        if (m_hasCondition && m_conditionMet)
	        {
		        EnableCorrectObjects();
	        }
	        
	        // For interactions which have no conditional, then make the object active, but only if this is not a dummy drop.
	        else if(m_hasCondition == false && !m_isDummyDrop)
	        {
		        EnableCorrectObjects();
	        }
        }
        
        
        /// <summary>
        /// This is what happens when the user drops an incorrect item.
        /// </summary>
        private void Incorrect()
        {
	        // && binds tighter than ||, so the condition gates only FIRE_ON_INCORRECT and
	        // FIRE_ALWAYS fires regardless. Without a condition m_conditionMet is true after Init.
	        if (this.m_fireInteractionWhen == FireOptions.FIRE_ON_INCORRECT && m_conditionMet == true
	            || this.m_fireInteractionWhen == FireOptions.FIRE_ALWAYS)
	        {
		        Fire();
	        }
        }
		#endregion


		
	


		#region Capture and Restore
		/// <inheritdoc />
		public void OnCaptureLoad(CaptureReader loader, int version)
		{
			// Save always writes "active", but it is read back only when the target object exists.
			// The check is false for a null or destroyed object.
			if (m_setActiveOnCorrect)
			{
				m_setActiveOnCorrect.SetActive(loader.LoadNative<bool>("active"));
			}

			bool canInteract = loader.LoadNative<bool>("CanInteract");
			// Same count restore as InputInteraction: false drops every request, true from zero
			// leaves one.
			while (CanInteract != canInteract)
				CanInteract = canInteract;
		}

		/// <inheritdoc />
		public int OnCaptureSave(CaptureWriter saver)
		{
			saver.SaveNative("CanInteract", CanInteract);
			// Saves false when there is no target object.
			saver.SaveNative("active", m_setActiveOnCorrect && m_setActiveOnCorrect.activeSelf);

			return 0;
		}
		#endregion

    }
}
