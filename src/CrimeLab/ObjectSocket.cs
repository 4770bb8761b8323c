using UnityEngine;
using Belviro.SceneCapture;

namespace CrimeLab
{
	public class ObjectSocket : Socket, IObjectCapture
	{
		[System.Serializable]
		public class TextFeedback
		{
			public string m_wrongKeyText; // For cases where the player drops the wrong key onto a key hole.
			public string[] m_incorrectFeedback; // For cases where the player drops any item onto the lock that is not a suitable key.
			public Show3DTextReaction m_3dTextFeedback;
		}

		[SerializeField]
		private GameObject m_objectInLock;
		[SerializeField]
		private InventoryItem m_key;
		[SerializeField]
		private DropInteraction m_dropInteraction;
		[SerializeField]
		private DropInteraction m_incorrectDropInteraction;
		[SerializeField]
		private bool m_isKeyHole = false;
		[SerializeField]
		private TextFeedback m_feedback;

		private bool SuccessfullyDropped{get; set;}

		protected override void Start()
		{
			base.Start();

			// A socket cannot work without its key, so setup fails loudly here.
			if (m_key == null)
			{
				throw new System.ApplicationException(string.Format("Missing Key on {0}", gameObject.name));
			}
			Key = m_key;			
			
			// We need to have the object active at the end of the scene, so disable it here
			if (m_objectInLock != null)
				m_objectInLock.SetActive(false);
		}

		//only fires once when you drag something
		public override bool OnItemDrop (InventoryItem dropped)
		{
			// m_dropInteraction is used without a null check, so it must be assigned.
			if (!enabled || !m_dropInteraction.CanInteract)
				return false;

			bool isOpened = false;
			// Unity's == compares identity here, not InventoryItem.Equals, so "*" names do not
			// open the lock.
			if (dropped == m_key) //let's see if it's our key!
			{
				// Reveal object
				if (m_objectInLock != null)
				{
					m_objectInLock.SetActive(true);
					// Only set when there is an object to reveal; this flag is what save and load
					// restore.
					SuccessfullyDropped = true;
				}

				m_dropInteraction.Dropped(dropped);

				isOpened = true;

				if (m_dropReaction != null)
				{
					StartCoroutine(m_dropReaction.React());
				}
			}
			else
			{
				if (m_incorrectDropInteraction != null)
					m_incorrectDropInteraction.Dropped(dropped);

				if (m_feedback.m_3dTextFeedback != null)
					ShowPlayerFeedback(dropped);
			}
			
			// True for the right key even when m_objectInLock is unset.
			return isOpened;
		}

		private void ShowPlayerFeedback(InventoryItem itemDropped)
		{
			// m_incorrectFeedback must hold at least one entry; Random.Range(0, 0) returns 0,
			// which would index an empty array.
			if(m_isKeyHole)
			{
				if (itemDropped.m_isAKey)
				{
					if (m_feedback.m_3dTextFeedback)
					{
						m_feedback.m_3dTextFeedback.SetMessage( m_feedback.m_wrongKeyText );
						m_feedback.m_3dTextFeedback.ManualTrigger();

					}
				}
				else
				{
					//if it's not a key
					m_feedback.m_3dTextFeedback.SetMessage( m_feedback.m_incorrectFeedback[UnityEngine.Random.Range(0, m_feedback.m_incorrectFeedback.Length)] );
					m_feedback.m_3dTextFeedback.ManualTrigger();
				}
			}
			else
			{
				//if it's a box with a padlock:
				m_feedback.m_3dTextFeedback.SetMessage( m_feedback.m_incorrectFeedback[UnityEngine.Random.Range(0, m_feedback.m_incorrectFeedback.Length)] );
				m_feedback.m_3dTextFeedback.ManualTrigger();
			}
		}

		public int OnCaptureSave(CaptureWriter saver)
		{
			saver.SaveNative("SuccessfullyDropped", SuccessfullyDropped);
			// Save format version 0; OnCaptureLoad rejects any other.
			return 0;
		}

		public void OnCaptureLoad(CaptureReader loader, int version)
		{
			if (version != 0)
				throw new System.ApplicationException("arghh");

			bool successfullyDropped = loader.LoadNative<bool>("SuccessfullyDropped");
			SuccessfullyDropped = successfullyDropped;

			// Safe to dereference because the saved flag is only true when m_objectInLock was set.
			if (successfullyDropped)
				m_objectInLock.SetActive(true);
		}
	}
}
