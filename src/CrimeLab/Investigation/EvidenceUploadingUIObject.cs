/*
 * The scan widget, placed at the current touch. SetUp starts Upload, which fills the bar over
 * m_scanTime seconds while reporting progress, then raises ScanCompleted. The owner then calls one
 * of the result methods, which shows a localised message and raises ReadyToDestroy after
 * m_messageTime. CancelUpload stops the scan and raises ReadyToDestroy at once. Each event carries
 * the evidence given to SetUp.
 */
using System;
using System.Collections;
using Belviro.Localisation;
using UnityEngine;

namespace CrimeLab.Investigation
{
	/// <summary>
	/// The scan progress widget at the finger: fills, completes, shows the result its owner picks, then is ready to destroy.
	/// </summary>
	public class EvidenceUploadingUIObject : MonoBehaviour
	{
		[SerializeField]
		private UIProgressBar m_progressBar;

		[SerializeField]
		private UILabel m_message;

		[SerializeField]
		private float m_scanTime = 2f;

		[SerializeField]
		private float m_messageTime = 1.5f;

		[SerializeField]
		private string m_completeKey = "Inspector_Upload_Complete", m_inCompleteKey = "Inspector_Upload_Incomplete",
			m_alreadyFoundKey = "Inspector_Upload_AlreadyFound", m_allFoundKey = "Inspector_Upload_AllFound",
			m_noEvidenceKey = "Inspector_Upload_NoEvidence";

		private Evidence m_evidence;
		private LocalisationBehaviour m_localisation;

		public event Action<float> Progress;

		public event Action<Evidence> ScanCompleted;

		public event Action<Evidence> ReadyToDestroy;

		public void SetUp(Evidence evidence, UICamera uiCamera, Transform parent, LocalisationBehaviour localisation, bool inCompleteEvidence)
		{
			m_evidence = evidence;
			m_localisation = localisation;
			if (inCompleteEvidence)
			{
				// Incomplete evidence swaps the completion key for the incomplete one; a later
				// call to SetCompleteMessage still overrides it.
				m_completeKey = m_inCompleteKey;
			}
			transform.parent = parent;
			transform.position = uiCamera.camera.ScreenToWorldPoint(UICamera.currentTouch.pos);
			// The coroutine is started by name so that CancelUpload can stop it by the same name.
			StartCoroutine("Upload");
		}

		public void SetCompleteMessage(string key)
		{
			m_completeKey = key;
		}

		public void EvidenceAlreadyFound()
		{
			ShowResult(m_alreadyFoundKey);
		}

		public void AllEvidenceFound()
		{
			ShowResult(m_allFoundKey);
		}

		public void NoEvidence()
		{
			ShowResult(m_noEvidenceKey);
		}

		public void CompleteUpload()
		{
			ShowResult(m_completeKey);
		}

		public void CancelUpload()
		{
			StopCoroutine("Upload");
			if (ReadyToDestroy != null)
			{
				ReadyToDestroy(m_evidence);
			}
		}

		private IEnumerator Upload()
		{
			// With m_scanTime 2 and 0.5 s frames, progress reads 0, 0.25, 0.5 and 0.75, then
			// exactly 1 after the loop.
			for (float time = 0f; time < m_scanTime; time += Time.deltaTime)
			{
				ReportProgress(time / m_scanTime);
				yield return null;
			}
			ReportProgress(1f);
			if (ScanCompleted != null)
			{
				ScanCompleted(m_evidence);
			}
		}

		private void ReportProgress(float progress)
		{
			m_progressBar.value = progress;
			if (Progress != null)
			{
				Progress(progress);
			}
		}

		private void ShowResult(string key)
		{
			m_message.text = m_localisation.GetText(key);
			StartCoroutine(ReadyAfterMessage());
		}

		private IEnumerator ReadyAfterMessage()
		{
			yield return new WaitForSeconds(m_messageTime);
			if (ReadyToDestroy != null)
			{
				ReadyToDestroy(m_evidence);
			}
		}
	}
}
