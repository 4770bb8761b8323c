/*
 * Clickable icon for a question. Setup names the object, enables its collider only while the
 * sibling visibility component reports visible, and swaps to the answered sprite once the question
 * is answered. Start relays clicks through Clicked.
 */
using System;
using UnityEngine;

namespace CrimeLab.Investigation {
	public class RaisedQuestionIcon : MonoBehaviour {
		public event Action Clicked;

		[SerializeField]
		string m_answeredSprite;

		EvidencePanel.EvidencePanelVisibility m_visibility;

		public void Setup(Question q) {
			name = string.Format("RaisedQuestionIcon for \"{0}\"", q.name);
			SetupColliderFromVisibility();
			SetupSpriteSwitchOnQuestionAnswer(q);
		}

		void SetupColliderFromVisibility() {
			var visibility = GetComponent<EvidencePanel.EvidencePanelVisibility>();
			Action ondoit = () => {
				collider.enabled = visibility.IsVisible;
			};

			visibility.VisibilityChanged += ondoit;
			visibility.OcclusionChanged += ondoit;
			// Apply the current visibility now rather than waiting for the first event.
			ondoit();
		}

		void SetupSpriteSwitchOnQuestionAnswer(Question q) {
			var sprite = GetComponent<UISprite>();
			Action ondoit = () => {
				sprite.spriteName = m_answeredSprite;
			};

			q.Answered += ondoit;
			if (q.IsAnswered)
				ondoit();
		}

		public void Start() {
			UIEventListener.Get(gameObject).onClick += (a) => {
				if (Clicked != null)
					Clicked();
			};
		}
	}
}
