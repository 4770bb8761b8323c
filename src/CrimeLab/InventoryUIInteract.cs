using UnityEngine;
using Belviro;
using Belviro.Core;

namespace CrimeLab
{
    /// <summary>
    /// Handles inventory UI interactions.
    /// </summary>
    public class InventoryUIInteract : MonoBehaviour
    {
        /// <summary>
        /// Input in OnPress and OnDrag is ignored until MoveToRestPosition sets this to true.
        /// </summary>
        public bool m_isReady = false;

        /// <summary>
        /// Inventory View component.
        /// </summary>
        public InventoryItemView m_invView = null;

        /// <summary>
        /// To be animated to the deck, texture to show on UI when held.
        /// </summary>
        public UITexture m_texture = null;

        /// <summary>
        /// Rest position is the position this object should sit at
        /// until selected by the user.
        /// </summary>
        public Vector3 m_restPosition = Vector3.zero;

        /// <summary>
        /// Index of item in inventory.
        /// </summary>

        public int m_itemIndex = default(int);

        private GameObject m_currentObject = null;


        // Keep track of the touch and current position
        private int m_previousTouch = 0;
        private Vector3 touchPosition = Vector3.zero;

        private TweenScale scale;

        public event System.Action m_itemSelected;

        private void Start()
        {
            // Any texture assigned in the inspector is replaced by the UITexture on this object,
            // which is null if none is attached.
            m_texture = GetComponent<UITexture>();

            // The scale tween is created at runtime from the current local scale, so a scale of 1
            // tweens to 2.3 over 0.2 seconds.
            scale = gameObject.AddComponent<TweenScale>();
            scale.from = transform.localScale;
            scale.to = transform.localScale * 2.3f;
            scale.duration = 0.2f;
            scale.method = UITweener.Method.Linear;

            scale.PlayReverse();

            touchPosition = transform.position;
        }

        public void MoveToRestPosition(Vector3 restPosition, Vector3 startScale, float time)
        {
            m_isReady = true;
        }

        private void OnClick()
        {
            StartCoroutine(m_invView.ItemWasSelected(m_texture, this));
        }

        private void OnPress(bool isPressed)
        {
            // Ignore processing input if it is not ready to be used
            if (!m_isReady)
                return;

            // If hovering over this object, and is active and pressed
            if (isPressed)
            {
                //Already performed a pressdown
                if (m_previousTouch != 0)
                    return;
                Logging.Log("PRESSED " + isPressed);
                PressDown();
            }
            else
            {
                Release();
            }
        }

        // On Press Method
        private void PressDown()
        {
            // The touch ID is stored so that OnDrag follows only the touch that started this
            // press.
            m_previousTouch = UICamera.currentTouchID;
            touchPosition = m_restPosition;

            m_invView.ItemPressed(m_texture,this);
        }

        //Release
        private void Release()
        {
            m_previousTouch = 0;
            m_invView.ItemWasDropped(m_texture,this);
        }
        // On Drag Method
        private void OnDrag(Vector2 delta)
        {
            // Ignore processing input if it is not ready to be used
            if (!m_isReady)
                return;

            // If this is a different touch then we are dragging, then don't do anything
            if (UICamera.currentTouchID != m_previousTouch)
                return;

            // These default to one, so positions stay unscaled when no ResolutionManager is
            // registered.
            Vector2 screenToAspect  = Vector2.one;
            Vector2 aspectToScreen  = Vector2.one;

            ResolutionManager resolutionManager = SingletonManager.Get<ResolutionManager>();
            if( resolutionManager != null )
            {
                screenToAspect  = resolutionManager.xyScale;
                aspectToScreen  = resolutionManager.xyScaleInv;
            }

            UICamera.MouseOrTouch touch     = UICamera.GetTouch(m_previousTouch);
            Vector2 unscaledPosition        = touch.pos;
            Vector2 scaledPosition          = touch.pos;

            // Only the raycast uses the aspect-scaled position; the drag target below uses the
            // unscaled touch position with the UI camera.
            scaledPosition.Scale(screenToAspect);
            Camera cam = GameSpecificGlobals.GameGlobals.m_cameraManager.ActiveCamera;
            // With no active camera, the whole drag step is skipped, including hover updates and
            // movement.
            if (cam == null)
                return;
            
            Ray ray                         = cam.ScreenPointToRay(scaledPosition);
            RaycastHit hitInfo = new RaycastHit();
            
            if(Physics.Raycast( ray, out hitInfo, float.PositiveInfinity))
            {
                // This tests the hit object's layer bit in the drop mask; for example, layer 8
                // checks mask bit 256.
                if((((1 << hitInfo.collider.gameObject.layer) & m_invView.m_dropLayerMask.value) != 0) )
                {
                    m_currentObject = hitInfo.collider.gameObject;
                    m_invView.OverSocket(m_currentObject);
                }
                else
                {
                    // The hovered socket is cleared when the ray misses or hits a layer outside
                    // the drop mask.
                    m_invView.OverSocket(null);
                }
            }
            else
	        {
                m_invView.OverSocket(null);
            }
            // Get the drag and set the object's position to it
            touchPosition = UICamera.currentCamera.ScreenToWorldPoint(unscaledPosition + delta);
            // At 60 fps the factor is about 0.33 of the gap per frame; frames longer than 0.05 s
            // reach 1 and snap to the target.
            transform.position = Vector3.Lerp( transform.position, touchPosition,  Time.smoothDeltaTime*20.0f );
        }     
    }
}
