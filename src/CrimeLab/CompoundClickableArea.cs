/*
 * Clickable area whose tap test passes if the tap falls in any of a listed set of areas, each
 * treated as a horizontal disc within a Y band. Start appends this area to that list only while
 * playing, so its own disc counts too.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CrimeLab
{
	public class CompoundClickableArea : ClickableArea 
	{
		[SerializeField]
		List<ClickableArea> m_clickableAreas;

		protected override void Start()
		{
			m_clickArea = GetComponent<ClickableShape>();
    		if(Application.isPlaying)
			{
				m_behaviour = ClickableAreaBehaviours.GetBehaviour(m_behaveAs, gameObject);
				m_behaviour.RegisterArea(this);
				
				if(m_remoteCollider != null)
					UIEventListener.Get(m_remoteCollider.gameObject).onClick += RemoteClick;
				
				m_clickableAreas.Add(this);
			}
		}
		public override bool isTapInside(Vector3 tapPoint, ref float shortestDistance)
        {
			foreach(ClickableArea area in m_clickableAreas)
			{
				var position = area.m_tapZonePosition;
				
		    	// The disc centre is taken at the tap's height, so only horizontal distance
		    	// counts.
		    	Vector3 tapField = new Vector3(position.x, tapPoint.y, position.z);
                var distance 	 = Vector3.Distance(tapPoint, tapField);			
                
				// A tap at (1,2,0) against a zone at x=4, z=4 gives distance 5: a hit needs a
				// radius and a shortest distance above 5 and a Y strictly inside the band.
				if (distance < shortestDistance && 
					distance 		< 	area.m_tapRadius && 
		    		tapPoint.y 		> 	area.m_tapDiscLowerY && 
					tapPoint.y 		<	area.m_tapDiscUpperY
				)
                {
					shortestDistance = distance;
	                return true;		
                }
			}
            return false;
        }
	}
}
