/*
 * Runs the evidence-inspection overlay. A small bootstrap component clones its UI and inspector
 * prefabs on Start. EvidenceInspectorUI is then set up with an inspected object and shows a
 * localised discovered/total counter, one bullet per found evidence item, UV toggle buttons and a
 * delayed pinch-to-exit hint. SetUp must run first: it picks the counter format and wires
 * scan-area events into closures that share a scanCompleted flag and the single upload progress
 * widget. Scan results and externally reported evidence flow into DiscoverEvidence. CloseUI raises
 * Close, which unhooks those handlers, and PinchedToExit plays the close clip.
 */
using UnityEngine;
using Belviro.Core;
using Belviro.Localisation;
using System.Collections;
using System.Collections.Generic;

namespace CrimeLab.Investigation
{
    public class EvidenceInspectorT : MonoBehaviour
    {
        #region Fields...
        [SerializeField]
        private EvidenceInspectorUI m_inspectorGui = null;
        [SerializeField]
        private EvidenceInspector m_evidenceInspector = null;
        #endregion

        #region Properties
        public EvidenceInspectorUI InspectorUI
        {
            get {return m_inspectorGui;}
            private set {m_inspectorGui = value;}
        }

        public EvidenceInspector Inspector
        {
            get {return m_evidenceInspector;}
            private set {m_evidenceInspector = value;}
        }
        #endregion

        #region Methods
        void Start()
        {
            // Each serialized prefab reference is replaced by its new clone through the private
            // setters, so after Start both properties return scene instances rather than the
            // prefabs.
            InspectorUI = Instantiate(m_inspectorGui) as EvidenceInspectorUI;
            Inspector = Instantiate(m_evidenceInspector) as EvidenceInspector;
        }
        #endregion
    }

    public class EvidenceInspectorUI : MonoBehaviour
    {
        #region Fields...
        [SerializeField]
        string m_examineEvidenceString = null;

        [SerializeField]
        string m_examineEvidenceFurtherString = null;

        [SerializeField]
        string m_examineEvidenceFingerprintString = null;

        [SerializeField]
        string m_nothingToExamineString = null;

        string m_examineString = null;

        [SerializeField]
        string m_fingerScannedString = null;

        /// <summary>
        /// Stored by SetUp; CheckLookingAtHand and StartPinchHint read it, so StartPinchHint
        /// expects SetUp to have run first.
        /// </summary>
        public EvidenceInspectorObject InspectorObject;

        [SerializeField]
        private AnimationClip m_open = null;
        [SerializeField]
        private AnimationClip m_close = null;


        [SerializeField]
        private UIButton m_closeButton = null;

        [SerializeField]
        private UIButton m_uvOn = null;

        [SerializeField]
        private UIButton m_uvOff = null;

        [SerializeField]
        private UILabel m_evidenceDiscoveredText = null;

        [SerializeField]
        private EvidenceUploadingUIObject m_evidenceUploadProgressPrefab = null;

        /// <summary>
        /// Only one upload widget exists at a time: a new scan destroys the previous one,
        /// ReadyToDestroy destroys it, and while it is non-null PinchedToExit refuses to close. A
        /// destroyed widget compares equal to null through Unity's overloaded equality.
        /// </summary>
        EvidenceUploadingUIObject m_uploadProgress = null;

        [SerializeField]
        GameObject m_pinchPrefab = null;

        [SerializeField]
        Transform m_pinchParent1 = null;

        [SerializeField]
        Transform m_pinchParent2 = null;

        /// <summary>
        /// Delay in seconds between ShowPinchHint committing and the two hint symbols appearing.
        /// </summary>
        [SerializeField]
        float m_secondsBeforePinch = 6.0f;

        [SerializeField]
        UISprite m_evidenceBulletPointPrefab = null;

        [SerializeField]
        Transform m_evidenceBulletPointFirstAnchor = null;

        [SerializeField]
        UISprite m_fullyExaminedSprite = null;

        [SerializeField]
        UISprite m_notFullyExaminedSprite = null;


        /// <summary>
        /// Index of the last bullet created; starting at -1 means the first pre-increment yields 0,
        /// so the first bullet sits on the anchor itself.
        /// </summary>
        int m_currentEvidencePoint = -1;

        /// <summary>
        /// Set when a ShowPinchHint run commits; cleared only if that run bails out after its delay
        /// or when this GameObject is destroyed.
        /// </summary>
        bool m_pinchHintActive = false;
        #endregion

        #region Properties
        public event System.Action DisableObject;
        public event System.Action StartedScan;
        public event System.Action CompletedScanNoEvidence;
        public event System.Action CancelledScan;
        public event System.Action CompletedScanWithEvidence;
        public event System.Action<float> ScanProgress;
        /// <summary>
        /// Private; raised by CloseUI, and HookScanProcessEvents adds the handler that unhooks the
        /// scan-area and inspector-object events.
        /// </summary>
        event System.Action Close;
        public event System.Action UIRequestedClose;
        public event System.Action UVTurnedOn;
        public event System.Action UVTurnedOff;

        /// <summary>
        /// Raised by DiscoverEvidence once everything has been found.
        /// </summary>
        event System.Action AllEvidencesDiscovered;
        public event System.Action<EvidenceInspectorUI> LookingAtHand;
        public event System.Action InspectorUISetup;
        public UIButton CloseButton
        {
            get { return m_closeButton; }
        }

        /// <summary>
        /// When true, ShowPinchHint exits immediately without marking a hint active.
        /// </summary>
        public bool TutorialIsOverriding 
        {
            get;
            set;
        }

        /// <summary>
        /// Checked both before and after the delay, so setting it during the wait cancels a pending
        /// hint.
        /// </summary>
        public bool DontAllowPinchHint 
        {
            get;
            set;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Raises LookingAtHand only when an object is set and the item it holds is a hand; a
        /// missing object or item returns silently.
        /// </summary>
        void CheckLookingAtHand()
        {
            if (InspectorObject == null)
                return;

            if(InspectorObject.ItemHoldingEvidence == null)
                return;

            if (InspectorObject.ItemHoldingEvidence.isHand)
            {
                if (LookingAtHand != null)
                    LookingAtHand(this);
            }
        }

        /// <summary>
        /// Order matters: InspectorObject is stored before listeners run, m_examineString is chosen
        /// before UpdateDiscoveryText formats it, and bullets for already-found evidence are
        /// created before scan events are hooked, so later discoveries number on after them.
        /// </summary>
        public void SetUp(EvidenceInspectorObject inspectorObject, LocalisationBehaviour localisation, UICamera inspectorUICamera)
        {
            InspectorObject = inspectorObject;

            CheckLookingAtHand();

            if (InspectorUISetup != null)
                InspectorUISetup();

            // No evidence at all takes priority over the hand case, so a hand holding nothing
            // shows the nothing-to-examine text.
            if (inspectorObject.ItemHoldingEvidence.NumEvidences == 0)
                m_examineString = m_nothingToExamineString;
            else if (inspectorObject.ItemHoldingEvidence.isHand)
                m_examineString = m_examineEvidenceFingerprintString;
            else
            {
                m_examineString = m_examineEvidenceString;
            }

            UpdateDiscoveryText(inspectorObject, localisation);

            SetUpEvidenceFoundAlready(inspectorObject, localisation);

            // Reopening an item whose evidence is all found shows the completed sprite and
            // schedules the hint straight away.
            if (inspectorObject.FoundAllEvidences())
            {
                StartCoroutine(ShowPinchHint());
                m_fullyExaminedSprite.gameObject.SetActive(true);
                m_notFullyExaminedSprite.gameObject.SetActive(false);
            }
            HookScanProcessEvents(inspectorObject, localisation, inspectorUICamera);

            SetUpUVLightButtons();

            // Requires an Animation component on this GameObject holding a clip with the same name
            // as m_open.
            Animation animation = GetComponent<Animation>();
            animation.Play(m_open.name);
        }

        public void StartPinchHint()
        {
            if (InspectorObject.FoundAllEvidences())
            {
                StartCoroutine(ShowPinchHint());
            }
        }

        /// <summary>
        /// Returns without starting a timer if the tutorial overrides, a hint is already pending or
        /// shown, or hints are disallowed.
        /// </summary>
        IEnumerator ShowPinchHint()
        {
            if (TutorialIsOverriding)
                yield break;
            if (m_pinchHintActive)
                yield break;
            if (DontAllowPinchHint)
                yield break;
            m_pinchHintActive = true;
            yield return new WaitForSeconds(m_secondsBeforePinch);

            if (DontAllowPinchHint)
            {
                m_pinchHintActive = false;
                yield break;
            }

            // Each symbol is parented and reset to an identity local transform so it sits exactly
            // on its anchor.
            GameObject symbol1 = Instantiate(m_pinchPrefab) as GameObject;
            GameObject symbol2 = Instantiate(m_pinchPrefab) as GameObject;

            symbol1.transform.parent = m_pinchParent1;
            symbol1.transform.localPosition = Vector3.zero;
            symbol1.transform.localRotation = Quaternion.identity;
            symbol1.transform.localScale = Vector3.one;

            symbol2.transform.parent = m_pinchParent2;
            symbol2.transform.localPosition = Vector3.zero;
            symbol2.transform.localRotation = Quaternion.identity;
            symbol2.transform.localScale = Vector3.one;

            // Cleanup is tied to this GameObject's destruction rather than to closing; the null
            // checks skip symbols already destroyed elsewhere.
            ComponentEvents.Get(gameObject).Destroyed += () =>
            {
                m_pinchHintActive = false;
                if(symbol1 != null)
                    Destroy(symbol1);
                if (symbol2 != null)
                    Destroy(symbol2);
            };
        }

        /// <summary>
        /// All handlers built here share scanCompleted and the captured object, localisation and
        /// camera, and the Close handler removes these same delegate instances, so unsubscription
        /// matches subscription.
        /// </summary>
        void HookScanProcessEvents(EvidenceInspectorObject inspectorObject, LocalisationBehaviour localisation, UICamera inspectorUICamera)
        {
            System.Action<Evidence, bool> ScanStarted = null;
            System.Action<Evidence> EvidenceGivenExternally = null;
            System.Action ScanStopped = null;
            

            System.Action AllEvidenceFound = null;

            System.Action<float> ScanningInProgress = null;
            ScanningInProgress = (float obj) => 
            {
                if (ScanProgress != null)
                    ScanProgress(obj);
            };

            // True from a scan completing until the next scan starts or its widget reports ready
            // to destroy; while true, externally reported evidence and stop events are ignored.
            bool scanCompleted = false;

            // Evidence reported by the object outside a scan is discovered only while no completed
            // scan result is pending.
            EvidenceGivenExternally = (Evidence obj) => 
            {
                if (!scanCompleted)
                {
                    DiscoverEvidence(obj, inspectorObject, localisation);
                }
            };

            inspectorObject.newEvidenceDiscovered += EvidenceGivenExternally;

            // Stopping before completion raises CancelledScan and cancels the upload widget; a
            // stop after completion does nothing.
            ScanStopped = () => 
            {
                
                if (!scanCompleted)
                {
                    if (CancelledScan != null)
                        CancelledScan();

                    if (m_uploadProgress != null)
                        m_uploadProgress.CancelUpload();
                }
            };


            // Each scan start destroys any previous widget and builds a new one from the prefab,
            // passing the scanned evidence and whether it is incomplete; the subscriptions below
            // belong to that new widget.
            ScanStarted = (obj, inCompleteEvidence) =>
            {
                if(m_uploadProgress != null)
                    Destroy(m_uploadProgress.gameObject);

                if (StartedScan != null)
                    StartedScan();

                scanCompleted = false;
                m_uploadProgress = Instantiate(m_evidenceUploadProgressPrefab) as EvidenceUploadingUIObject;

                m_uploadProgress.SetUp(obj, inspectorUICamera, transform, localisation, inCompleteEvidence);

                m_uploadProgress.Progress += ScanningInProgress;

                if (inspectorObject.ItemHoldingEvidence.isHand)
                {
                    m_uploadProgress.SetCompleteMessage(m_fingerScannedString);
                }

                // The lambda reads m_uploadProgress when it runs, not necessarily the widget that
                // registered it.
                m_uploadProgress.ReadyToDestroy += (Evidence e) =>
                {
                    scanCompleted = false;
                    m_uploadProgress.Progress -= ScanningInProgress;
                    Destroy(m_uploadProgress.gameObject);
                };

                // Outcome order: already-discovered evidence wins, then the all-found case, then a
                // null result, and only otherwise a new discovery. Example: with two of three
                // items found and the scan returning the undiscovered third, the last branch runs,
                // DiscoverEvidence adds a bullet and the widget shows completion.
                m_uploadProgress.ScanCompleted += (Evidence e) =>
                {
                    scanCompleted = true;

                    if((e && e.IsDiscovered))
                    {
                        m_uploadProgress.EvidenceAlreadyFound();
                        if (CompletedScanNoEvidence != null)
                            CompletedScanNoEvidence();
                    }
                    else if (inspectorObject.FoundAllEvidences())
                    {
                        if (CompletedScanNoEvidence != null)
                            CompletedScanNoEvidence();

                        m_uploadProgress.AllEvidenceFound();
                    }
                    else if(e == null)
                    {
                        if (CompletedScanNoEvidence != null)
                            CompletedScanNoEvidence();

                        m_uploadProgress.NoEvidence();
                    }
                    else
                    {
                        DiscoverEvidence(e, inspectorObject, localisation);

                        m_uploadProgress.CompleteUpload();

                        if (CompletedScanWithEvidence != null)
                            CompletedScanWithEvidence();
                    }
                };
            };

            // Each area is copied into p before subscribing; null entries in ScanAreas are skipped
            // here and in the unhook loop.
            foreach (ScannableArea a in inspectorObject.ScanAreas)
            {
                if (a == null)
                    continue;
                ScannableArea p = a;
                p.Scanning += ScanStarted;
                p.StoppedScan += ScanStopped;
            }

            Close += () =>
            {
                AllEvidencesDiscovered -= AllEvidenceFound;
                inspectorObject.newEvidenceDiscovered -= EvidenceGivenExternally;
                foreach (ScannableArea a in inspectorObject.ScanAreas)
                {
                    if (a == null)
                        continue;
                    ScannableArea p = a;
                    p.Scanning -= ScanStarted;
                    p.StoppedScan -= ScanStopped;
                }
            };
            // Assigned after the Close handler is built; that closure reads the variable when it
            // runs, so it removes this same instance.
            AllEvidenceFound = () => 
            {
               
            };

            AllEvidencesDiscovered += AllEvidenceFound;
        }

        /// <summary>
        /// Marks the evidence discovered if needed, adds a bullet at the next index, and on
        /// completion switches sprites, schedules the hint and raises AllEvidencesDiscovered before
        /// refreshing the counter.
        /// </summary>
        void DiscoverEvidence(Evidence e, EvidenceInspectorObject inspectorObject, LocalisationBehaviour localisation)
        {
            if (!e.IsDiscovered)
            {
                e.Discover();
            }

            // Example: with two pre-found bullets the index is 1; if the object now reports three
            // discovered, 1 <= 3, so a bullet goes at index 2.
            if (m_currentEvidencePoint <= inspectorObject.HowManyCurrentlyDiscovered())
                CreateEvidenceBulletPoint(e, ++m_currentEvidencePoint, localisation, false);
            if (inspectorObject.FoundAllEvidences())
            {
                StartCoroutine(ShowPinchHint());
                m_fullyExaminedSprite.gameObject.SetActive(true);
                m_notFullyExaminedSprite.gameObject.SetActive(false);
                if (AllEvidencesDiscovered != null)
                    AllEvidencesDiscovered();
            }
            UpdateDiscoveryText(inspectorObject, localisation);
        }

        /// <summary>
        /// Bullets for evidence discovered before this setup are created instantly visible, without
        /// animation, in the order of Evidences.
        /// </summary>
        void SetUpEvidenceFoundAlready(EvidenceInspectorObject inspectorObject, LocalisationBehaviour localisation)
        {
            foreach (Evidence a in inspectorObject.Evidences)
            {
                Evidence p = a;
                if (p.IsDiscovered)
                {
                    CreateEvidenceBulletPoint(p, ++m_currentEvidencePoint, localisation, true);
                }
            }
        }

        /// <summary>
        /// Each toggle hides itself and shows the other, so a click swaps which button is visible.
        /// Handlers are added on every call; PinchedToExit clears them.
        /// </summary>
        void SetUpUVLightButtons()
        {
            EventDelegate uvOn = new EventDelegate(() =>
            {
                m_uvOn.gameObject.SetActive(false);
                m_uvOff.gameObject.SetActive(true);

                if (UVTurnedOn != null)
                    UVTurnedOn();
            });

            EventDelegate uvOff = new EventDelegate(() =>
            {
                m_uvOn.gameObject.SetActive(true);
                m_uvOff.gameObject.SetActive(false);

                if (UVTurnedOff != null)
                    UVTurnedOff();
            });

            m_uvOn.onClick.Add(uvOn);
            m_uvOff.onClick.Add(uvOff);
        }

        /// <summary>
        /// Refused while an upload widget exists. Otherwise it drops all LookingAtHand listeners,
        /// raises DisableObject and UVTurnedOff, clears the UV button handlers and plays the close
        /// clip; it does not raise Close, which only CloseUI does.
        /// </summary>
        public void PinchedToExit()
        {
            if (m_uploadProgress != null)
                return;

            LookingAtHand = null;

            if(DisableObject != null)
            {
                DisableObject();
            }

            if(UVTurnedOff != null)
            {
                UVTurnedOff();
            }

            m_uvOn.onClick.Clear();
            m_uvOff.onClick.Clear();

            Animation animation = GetComponent<Animation>();
            animation.Play(m_close.name);
        }

        /// <summary>
        /// Evidence with an empty FoundKey gets no bullet, but the caller has already advanced the
        /// index, so the next bullet still sits one slot lower.
        /// </summary>
        void CreateEvidenceBulletPoint(Evidence ev, int currentPoint, LocalisationBehaviour localisation, bool startup)
        {
            if (ev.FoundKey.Length == 0)
                return;
            UISprite bullet = Instantiate(m_evidenceBulletPointPrefab) as UISprite;
            bullet.cachedTransform.parent = m_evidenceBulletPointFirstAnchor;
            bullet.cachedTransform.localPosition = Vector3.zero;
            bullet.cachedTransform.localScale = Vector3.one;

            bullet.GetComponentInChildren<UILabel>().text = localisation.GetText(ev.FoundKey);
            if (startup == false)
            {
                if (bullet.GetComponent<Animation>() != null)
                    bullet.GetComponent<Animation>().Play();
            }
            else
            {
                // Startup bullets skip the animation and are made fully opaque; this path requires
                // an AnimatedAlpha component, while the animated path checks for its Animation
                // first.
                bullet.GetComponent<AnimatedAlpha>().alpha = 1.0f;
            }
            // Offset example: index 2 with a 20-unit-high sprite moves it 2 * 20 * 2 = 80 units
            // below the anchor.
            bullet.cachedTransform.localPosition -= new Vector3(0.0f, bullet.height*2.0f *currentPoint, 0.0f);
        }

        /// <summary>
        /// UIRequestedClose listeners are notified first, then Close unhooks the scan handlers
        /// wired in SetUp.
        /// </summary>
        public void CloseUI()
        {
            if(UIRequestedClose != null)
            {
                UIRequestedClose();
            }
            if (Close != null)
            {
                Close();
            }
        }

        /// <summary>
        /// The localised text is a format string: {0} receives the discovered count and {1} the
        /// total, for example 2 and 5.
        /// </summary>
        void UpdateDiscoveryText(EvidenceInspectorObject inspectorObject, LocalisationBehaviour localisation)
        {
            int numDiscovered = inspectorObject.HowManyCurrentlyDiscovered();
            int numEvidence = inspectorObject.NumEvidences();
            m_evidenceDiscoveredText.text = string.Format(localisation.GetText(m_examineString), numDiscovered, numEvidence);
        }
        #endregion
    }
}
