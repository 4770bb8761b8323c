/*
 * Keeps a Question's world-space anchor on the configured question point whose paired camera point
 * is nearest the main camera, and keeps that choice across scene captures. Once a scene has
 * loaded, a handler hooked to the Question's PreRaiseFixup does the distance pick and records the
 * chosen point's name in m_parent. Saving writes that name, and loading looks it up again in
 * m_points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belviro.SceneCapture;

namespace CrimeLab.Investigation {
	public class QuestionWorldSpacePointFixup : MonoBehaviour, IObjectCapture {
		[Serializable]
		public class CameraPoint {
			public Transform cameraPoint;
			public Transform questionPoint;
		}

		[SerializeField]
		List<CameraPoint> m_points;

		string m_parent = string.Empty;

		delegate float CameraPointScorer(CameraPoint p);

		void Start() {
			Belviro.SceneCapture.SceneCapture.SceneLoaded += DoSetup;
		}

		void OnDestroy() {
			SceneCapture.SceneLoaded -= DoSetup;
		}

		void DoSetup() {
			// A name already restored from a capture fixes the anchor, so no nearest-camera
			// handler is attached.
			if (m_parent.Length > 0)
				return;

			var q = GetComponent<Question>();
			q.PreRaiseFixup += () => {
				var camPos = Camera.main.transform.position;
				Func<CameraPoint, float> scorer = p => {
					var distVec = p.cameraPoint.position - camPos;
					var distSqr = distVec.sqrMagnitude;
					return distSqr;
				};

				// Scores are squared distances, so the ordering matches true distance without a
				// square root: distances 3 and 4 score 9 and 16. m_points must be non-empty or
				// First throws.
				var bestPoint = m_points.OrderBy(scorer).First();
				q.WorldSpacePoint = bestPoint.questionPoint;
				m_parent = bestPoint.questionPoint.name;
			};
		}

		public void OnCaptureLoad(CaptureReader loader, int version) {
			if (version == 1) {
				m_parent = loader.LoadNative<string>("WorldSpacePoint");

				if (m_parent.Length > 0) {
					var q = GetComponent<Question>();
					// Matching is by Transform name, so the first entry with that name wins.
					var p = m_points.Find(x => x.questionPoint.name.Equals(m_parent));
					if (p != null)
						q.WorldSpacePoint = p.questionPoint;
					else
						m_parent = string.Empty;
				}
			}
		}

		public int OnCaptureSave(CaptureWriter saver) {
			saver.SaveNative("WorldSpacePoint", m_parent);

			// Only version 1 is read back by OnCaptureLoad.
			return 1;
		}
	}
}
