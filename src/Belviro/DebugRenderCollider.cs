/*
 * Outlines a GameObject's collider as an oriented box drawn through a BoundBoxesDrawLines
 * component on a camera. Start picks the deepest camera whose culling mask includes this object's
 * layer and gets or adds the line component there. Init then computes the bounds, eight corners
 * and twelve edges, and LateUpdate resends the same edges every frame. The box is computed only in
 * Init, so later movement is not reflected until Init runs again.
 */
using Belviro.Components.Cameras;
using UnityEngine;
namespace Belviro
{
	// Draws the bounding box associated with the Renderer of a GameObject
	public class DebugRenderCollider : MonoBehaviour
	{
		bool colliderBased = true;

		Color m_lineColor = new Color(0.0f, 1.0f, 0.4f, 0.74f);
		Camera m_camera;
		BoundBoxesDrawLines m_cameralines;
		Vector3[,] m_lines;
		Vector3[] m_corners;

		Bounds m_bound;
		Quaternion m_quat;
		Vector3 m_topFrontLeft, m_topFrontRight, m_topBackLeft, m_topBackRight;
		Vector3 m_bottomFrontLeft, m_bottomFrontRight, m_bottomBackLeft, m_bottomBackRight;

		/// <summary>
		/// Among cameras that render this layer, returns the one with the highest depth; on equal
		/// depth the first found is kept, and null is returned when none renders it.
		/// </summary>
		Camera GetLastCamera()
		{
			int myLayer = 1 << this.gameObject.layer;
			Camera lastCam = null;

			Camera[] cams = FindObjectsOfType<Camera>();

			foreach (Camera cam in cams)
			{
				// skip if this camera doesn't render this layer
				int mask = myLayer & cam.cullingMask;
				if (mask == 0)
					continue;

				if (lastCam == null)
					lastCam = cam;
				else
				{
					// want the camera that renders later (has higher depth)
					if (lastCam.depth < cam.depth)
					{
						lastCam = cam;
					}
				}
			}
			return lastCam;	
		}

		void Awake()
		{

		}

		void Start()
		{
			m_camera = GetLastCamera();

			if (m_camera != null)
			{
				m_cameralines = m_camera.GetComponent<BoundBoxesDrawLines>();
				if (m_cameralines == null)
				{
					m_cameralines = m_camera.gameObject.AddComponent<BoundBoxesDrawLines>();
				}
				Init();
			}
		}

		public void Init()
		{
			CalculateBounds();
			SetPoints();
			SetLines();

			if (m_cameralines != null)
			{
				m_cameralines.setOutlines(m_lines, m_lineColor);
			}
		}

		void LateUpdate()
		{
			if (m_cameralines != null)
			{
				m_cameralines.setOutlines(m_lines, m_lineColor);
			}
		}

		/// <summary>
		/// Collider.bounds is a world axis-aligned box, so the rotation is zeroed while it is read
		/// and restored in finally, giving the unrotated extents. Statically batched renderers keep
		/// their transform and use an identity rotation instead.
		/// </summary>
		void CalculateBounds()
		{
			bool isStatic = false;
			{
				Renderer renderer = GetComponent<Renderer>();
				if(renderer!=null)
				{
					isStatic = renderer.isPartOfStaticBatch;
				}
			}
			
			if(isStatic)
			{
				m_quat = Quaternion.Euler(0,0,0);
			}
			else
			{
				m_quat = this.transform.rotation;
			}

			Collider rcollider = GetComponent< Collider >();

			if (rcollider != null)
			{
				try
				{
					if (isStatic == false) {this.transform.rotation = Quaternion.Euler(0, 0, 0);}
					m_bound = rcollider.bounds;
				}
				finally
				{
					if (isStatic == false) {this.transform.rotation = m_quat;}
				}
			}
			else
			{
				// Without a collider, m_bound keeps its previous or default value.
				UnityEngine.Debug.Log("No collider attached");
			}
		}

		void SetPoints()
		{
			// Rotates the bounds centre about the transform position so the offset follows the
			// object's rotation.
			Vector3 center = this.transform.position + m_quat * (m_bound.center - this.transform.position);

			// Use the bounds as reference to set the corners
			m_topFrontRight = center + m_quat * Vector3.Scale(m_bound.extents, new Vector3(1, 1, 1));
			m_topFrontLeft = center + m_quat * Vector3.Scale(m_bound.extents, new Vector3(-1, 1, 1));
			m_topBackLeft = center + m_quat * Vector3.Scale(m_bound.extents, new Vector3(-1, 1, -1));
			m_topBackRight = center + m_quat * Vector3.Scale(m_bound.extents, new Vector3(1, 1, -1));

			m_bottomFrontRight = center + m_quat * Vector3.Scale(m_bound.extents, new Vector3(1, -1, 1));
			m_bottomFrontLeft = center + m_quat * Vector3.Scale(m_bound.extents, new Vector3(-1, -1, 1));
			m_bottomBackLeft = center + m_quat * Vector3.Scale(m_bound.extents, new Vector3(-1, -1, -1));
			m_bottomBackRight = center + m_quat * Vector3.Scale(m_bound.extents, new Vector3(1, -1, -1));

			// Set the corner points into an array
			m_corners = new Vector3[] 
			{
				m_topFrontRight,
				m_topFrontLeft,
				m_topBackLeft,
				m_topBackRight,
				m_bottomFrontRight,
				m_bottomFrontLeft,
				m_bottomBackLeft,
				m_bottomBackRight
			};
		}

		/// <summary>
		/// Corners 0-3 form the top ring and 4-7 the bottom ring, in the same order. For each i,
		/// line i joins top i to i+1, line i+4 is the vertical from i to i+4, and line i+8 joins
		/// bottom i+4 to 4+(i+1)%4. Example i = 3: 3-0, 3-7 and 7-4.
		/// </summary>
		void SetLines()
		{
			int end;
			int numlines = 12;

			m_lines = new Vector3[numlines, 2];
			for (int i = 0; i < 4; i++)
			{
				end = (i + 1) % 4;
				m_lines[i, 0] = m_corners[i];
				m_lines[i, 1] = m_corners[end];

				end = i + 4;
				m_lines[i + 4, 0] = m_corners[i];
				m_lines[i + 4, 1] = m_corners[end];

				m_lines[i + 8, 0] = m_corners[end];
				end = 4 + (i + 1) % 4;
				m_lines[i + 8, 1] = m_corners[end];
			}
		}
	}
}
