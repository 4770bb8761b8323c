/*
 * Stretches a sprite between two transforms each frame: Setup captures both ends in a closure that
 * Update reruns, which centres the line between them, turns it to their slope and sizes its width
 * to their distance.
 */
using Belviro;
using System;  
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class DeductionMapConnectingLine : MonoBehaviour
	{
		[SerializeField] UISprite m_line;  
		[SerializeField] int m_height;
		Action m_update;
		
		public void Setup(Transform a, Transform b)
		{
			name = string.Format("Connect \"{0}\" -> \"{1}\"", a.name, b.name);
			m_line.depth = 0;
            m_update = () =>
            {
                Reposition(a, b); 
			};
			m_update();
		}

		public void Update()
		{
			m_update();
		}
		
		void Reposition(Transform a, Transform b)
		{
			var center = ((a.transform.position + b.transform.position)*0.5f);
			transform.position = center;
			
			var left = a.position.x < b.position.x ? a : b;

			var right = (left == a) ? b : a;
			var dy = right.position.y - left.position.y;
			var dx = right.position.x - left.position.x;

			// dx is never negative because left has the smaller x, so a vertical pair gets 90
			// degrees; for example, ends at (0,0) and (2,2) give atan(1), which is 45 degrees.
			float radians = dx > float.Epsilon ? Mathf.Atan(dy / dx) : (Mathf.PI / 2);
			float angle = radians * Mathf.Rad2Deg;
			transform.localRotation = Quaternion.identity;
			transform.Rotate(Vector3.forward*angle, Space.Self);
			
			var local = (right.position - left.position);
			local = transform.worldToLocalMatrix*local;  
			
			var dist = local.magnitude;
			m_line.SetDimensions((int)dist, m_height);
		}		
	}
}
