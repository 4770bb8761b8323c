/*
 * Tracks whether an item has been discovered and forwards its child Evidence components' discovery
 * events to item-level listeners. Start subscribes to each Evidence found at that time and passes
 * on every event along with that Evidence. It raises AllEvidencesDiscovered whenever no
 * undiscovered Evidence remains. MarkDiscovered raises ItemFirstDiscovered on the first call only,
 * and the discovered flag is saved and restored through the capture interface.
 */
using Belviro;
using Belviro.Core;
using Belviro.SceneCapture;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CrimeLab.Investigation
{
	public class ItemHoldingEvidence : MonoBehaviour, IObjectCapture
	{
		public bool isHand;

		#region EVENTS
		
		public event Action ItemFirstDiscovered = null;
		public event Action AllEvidencesDiscovered = null;
		public event Action<Evidence> EvidenceDiscovered = null;
		public event Action<float,Evidence> EvidenceBeingDiscovered = null;
		public event Action<Evidence> StartedEvidenceDiscovery = null;
		public event Action<Evidence> CancelledEvidenceDiscovery = null;
		
		#endregion
		
		
		#region PROPERTIES

		public bool HasBeenDiscovered { get; private set; }
		
		public IEnumerable<Evidence> Evidences
		{
			get
			{
				// GetComponentsInChildren also returns an Evidence on this object itself and skips
				// inactive children. Each read builds a new array, so every count property below
				// rescans the hierarchy.
				return GetComponentsInChildren<Evidence>();
			}
		}

		public int NumEvidences
		{
			get
			{
				return Evidences.Count();
			}
		}

		public int HowManyLeftToDiscover
		{
			get { return Evidences.Where(e => (!e.IsDiscovered)).Count(); }
		}

		public int HowManyCurrentlyDiscovered
		{
			get { return Evidences.Where(e => (e.IsDiscovered)).Count(); }
		}
		
		public bool HasBeenInvestigated
		{
			get { return Evidences.Where(e => e.IsDiscovered).Any(); }
		}
		
		public bool RequiresFurtherInvestigation
		{
			get { return Evidences.Where(e => (!e.IsDiscovered)).Any(); }
		}
		
		public string NameKey
		{
			get { return m_nameKey; }
		}
		
		public string DescriptionKey
		{
			get { return m_descriptionKey; }
		}

		#endregion
		
		#region UNITY_CALLBACKS
		
		public void Start()
		{
			foreach (Evidence e in Evidences)
			{
				// Each foreach iteration gets its own e, so every handler reports the Evidence it
				// was attached to.
				e.Discovered += () =>
				{
					if (EvidenceDiscovered != null) { EvidenceDiscovered(e); }
					// This runs on every Discovered event while none remain, so a repeated
					// Discovered after all are found raises it again.
					if (HowManyLeftToDiscover == 0 && AllEvidencesDiscovered != null) { AllEvidencesDiscovered(); }
				};
				
				e.Discovering += (float progress) =>
				{
					if (EvidenceBeingDiscovered != null) { EvidenceBeingDiscovered(progress,e); }
				};
				
				e.CancelledDiscovery += () =>
				{
					if (CancelledEvidenceDiscovery != null) { CancelledEvidenceDiscovery(e); }
				};
				
				e.StartedDiscovery += () =>
				{
					if (StartedEvidenceDiscovery != null) { StartedEvidenceDiscovery(e); }
				};
			}
		}

		#endregion

		#region UTILS

		void CheckNamesNotEmpty()
		{
			if ((m_nameKey.Length == 0) || (m_descriptionKey.Length == 0))
			{
				throw new ApplicationException(string.Format("Name and description need filling in on \"{0}\"", this.name));
			}
		}

		#endregion

		#region PRIVATE_MEMBERS

		[SerializeField] private string m_nameKey = string.Empty;
		[SerializeField] private string m_descriptionKey = string.Empty;
		
		#endregion

		#region PUBLIC_METHODS

		public void MarkDiscovered()
		{
			// The flag is read before it is set, so only the change from false to true raises the
			// event.
			bool firstTime = (HasBeenDiscovered == false);
			HasBeenDiscovered = true;
			if(firstTime && (ItemFirstDiscovered != null))
			{
				ItemFirstDiscovered();
			}
		}

		public int  OnCaptureSave(CaptureWriter saver)
		{
			saver.SaveNative<bool>("Discovered", HasBeenDiscovered);
			// The returned 1 is the capture version. OnCaptureLoad reads the same key whatever
			// version it is given.
			return 1;
		}

		public void OnCaptureLoad(CaptureReader loader, int version)
		{
			HasBeenDiscovered = loader.LoadNative<bool>("Discovered");
		}

		#endregion
	}
}
