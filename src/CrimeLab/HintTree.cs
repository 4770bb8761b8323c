/*
 * Dialog hints tied to camera points. In the editor, HintTreeBuilder fills a HintTree with one
 * Hint per CameraPoint under a chosen object, all sharing one message and one stop interaction.
 * When play starts, HintTree adds a ShowDialogReaction and subscribes a closure to each hint's
 * CantAccess event that loads that hint's message and plays it. A hint with a stop interaction
 * unsubscribes itself when that interaction fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CrimeLab.Dialog;

namespace CrimeLab {
	[Serializable]
	public class Hint{
		public CameraPoint m_cameraPointForTrigger;
		[HideInInspector]
		public bool m_justPlayedMessageForTrigger;
		public Interaction m_stopTriggeringWhen;
		public Dialog.Dialog m_message;
	}
	
	public class HintTree : MonoBehaviour {
		[SerializeField]
		public List<Hint> m_hintsTree;
		ShowDialogReaction m_dialogReaction = null;
		
		void Start() {
			if(m_hintsTree.Count == 0)
				throw new ApplicationException("No hints in tree, possibly disable the component to continue");
			
			m_dialogReaction = gameObject.AddComponent<ShowDialogReaction>();			
			
			//Create an Event for each hint and Add it to the m_cameraPointForTrigger
			m_dialogReaction.setDialog(m_hintsTree[0].m_message);
			foreach(Hint h in m_hintsTree)
			{
				// Copy into a local so each closure captures this iteration's hint.
				Hint _h = h;
				Action listeners = null;
				if(_h.m_stopTriggeringWhen)
				{
					Action finished = null;
					// finished is declared first so the lambda can remove itself; listeners is
					// read when it runs, by which time it has been assigned.
					finished = () => {
						_h.m_cameraPointForTrigger.CantAccess -= listeners;
						_h.m_stopTriggeringWhen.Interacted -= finished;
						m_hintsTree.Remove(_h);
					};
					
					_h.m_stopTriggeringWhen.Interacted += finished;
				}
				listeners = () => {
					m_dialogReaction.setDialog(_h.m_message);
					ShowHint();
				};
				
				_h.m_cameraPointForTrigger.CantAccess += listeners;
			}
			// From here the hints live only in the closures, so Add after this point wires
			// nothing.
			m_hintsTree.Clear();
		}
		
		public void ShowHint() {
			StartCoroutine(m_dialogReaction.React());
		}
		//Only add hints during scene loading
		//And if their camerapoints are prepared with Awake
		public void Add(Hint h) {
			m_hintsTree.Add(h);
		}
	}

	[ExecuteInEditMode]
	public class HintTreeBuilder : MonoBehaviour
	{
		[SerializeField]
		CrimeLab.Interaction m_stopWhen;
		[SerializeField]
		CrimeLab.Dialog.Dialog m_message;
		[SerializeField]
		GameObject m_cameraPointSet;
		[SerializeField]
		HintTree m_hintTree;

		void Start(){
		}

		public void AddNewSet(){
			if(m_cameraPointSet == null || m_message == null)
			{
				Belviro.Logging.LogWarning("Tried adding new Hint without camerapoints//message");
				return;
			}
			
			CameraPoint[] children = m_cameraPointSet.GetComponentsInChildren<CameraPoint>();
			foreach(CameraPoint child in children)
			{
				CrimeLab.Hint hint = new CrimeLab.Hint();
				hint.m_cameraPointForTrigger = child;
				hint.m_message = m_message;
				hint.m_stopTriggeringWhen = m_stopWhen;
				m_hintTree.Add(hint);
			}
			
			m_message = null;
			m_cameraPointSet = null;
			m_stopWhen = null;
		}
		
		void Update () {
			// The builder works only in the editor and removes itself as soon as play begins.
			if(Application.isPlaying)
			{
				Destroy(this);
			}
		}
	}
}
