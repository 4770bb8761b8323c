// SKELETON(inspector): the scan / "uploading to lab" progress widget: animates progress 0..1 (Progress), raises ScanCompleted(e) at 1, shows the result message the caller picks (already found, all found, none, complete) and then raises ReadyToDestroy(e); CancelUpload ends the same way.
using System;
using Belviro.Localisation;
using UnityEngine;

namespace CrimeLab.Investigation
{
	public class EvidenceUploadingUIObject : MonoBehaviour
	{
		public event Action<float> Progress;

		public event Action<Evidence> ScanCompleted;

		public event Action<Evidence> ReadyToDestroy;

		public void SetUp(Evidence evidence, UICamera uiCamera, Transform parent, LocalisationBehaviour localisation, bool inCompleteEvidence)
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void SetCompleteMessage(string key)
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void EvidenceAlreadyFound()
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void AllEvidenceFound()
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void NoEvidence()
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void CompleteUpload()
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void CancelUpload()
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
