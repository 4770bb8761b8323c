/*
 * Shows spawned text messages one at a time. Each message is queued as its own coroutine, and a
 * single pump coroutine steps the front one each frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CrimeLab{
	public class QueuedMessageSystem : MonoBehaviour {

		Queue<System.Collections.IEnumerator> m_messageQueue;

		[SerializeField]
		GameObject m_messagePrefab;

		public void QueueMessage(string message, Vector3 position, Transform parent) {

			bool startMessages = false;
			// A pump starts only when the queue was empty, because a non-empty queue is already
			// being drained; the queue exists only after Start.
			if (m_messageQueue.Count == 0) {
				startMessages = true;
			}
			m_messageQueue.Enqueue(DisplayMessage(message, position, parent));
			if (startMessages) {
				StartCoroutine(QueueMessageSystem());
			}
		}

		void Start () {
			m_messageQueue = new Queue<System.Collections.IEnumerator>();
		}

		System.Collections.IEnumerator DisplayMessage(string message, Vector3 position, Transform parent) {

			GameObject go = GameObject.Instantiate(m_messagePrefab) as GameObject;
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.rotation = parent.rotation;
			EffectManager textEffects = go.GetComponentInChildren<EffectManager>();
			textEffects.SetText(message, true);
			yield return null;
		}

		System.Collections.IEnumerator QueueMessageSystem() {
			while (m_messageQueue.Count > 0) {
				System.Collections.IEnumerator i = m_messageQueue.Peek();
				// DisplayMessage spawns its message on the first step and ends on the second, so
				// each message takes two frames before the next begins.
				if (!i.MoveNext()) {
					m_messageQueue.Dequeue();
				}
				yield return null;
			}
		}
	}





}
