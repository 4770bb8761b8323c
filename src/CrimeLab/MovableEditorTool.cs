/*
 * Edit-mode tool that builds the object tree for a named Movable under m_sceneParent. It creates a
 * root node, or reuses one with the expected name, plus placeholder axis nodes. It adds a Movable
 * with input and output components chosen by the two enums, and a MovableReactionDriver wired to
 * eight CompoundReaction nodes. Two ScalarProperty nodes supply the driver's position and speed.
 * CreateMovable runs the steps in a fixed order because each step reads fields set by the one
 * before. Nothing already there is removed, so running it again on an existing root adds another
 * set of children and another driver.
 */
using UnityEngine;
using Belviro;

namespace CrimeLab
{
    [ExecuteInEditMode]
    public class MovableEditorTool : MonoBehaviour
    {
        /// <summary>
        /// Selects which drag-interpretation component AddInputInterpretationType adds.
        /// </summary>
        private enum InputType
        {
            asTurn,
            asSlide,
        }

        /// <summary>
        /// Selects which LinearOutput component AddOutputInterpretationType adds.
        /// </summary>
        private enum OutputType
        {
            asTurn,
            asSlide,
        }

        [SerializeField]
        private InputType m_inputType;
        [SerializeField]
        private OutputType m_outputType;
        [SerializeField]
        private Transform m_sceneParent;
        /// <summary>
        /// Prefix for every created node's name. The root is looked up or created as "&lt;name&gt;
        /// Movable Logic".
        /// </summary>
        [SerializeField]
        private string m_movableName;

        /// <summary>
        /// The following fields are filled in by the build steps and read by later ones. They are
        /// not serialized, so they hold only what the latest CreateMovable call set.
        /// </summary>
        private GameObject m_movableGameobject;
        private Transform m_cachedTransform;
        private Movable m_movable;
        private MovableReactionDriver m_reactionDriver;
        private ActivateGameobjectReaction[] m_reactions;

        public void CreateMovable()
        {
            // Must run first, because it sets m_movableGameobject and m_cachedTransform, which
            // every later step parents under.
            CreateMovableParentNode();
            CreateMovementAxesNodes();

            // Sets m_movable, which the reaction driver receives next.
            AddMovableComponent();

            // Sets m_reactionDriver, which CreatePropertiesNodes then fills in.
            CreateMovableReactionDriver();

            CreatePropertiesNodes();
        }

        /// <summary>
        /// Creates a Properties node with two ScalarProperty children and assigns them as the
        /// driver's position and speed properties. It relies on m_reactionDriver being set already.
        /// </summary>
        private void CreatePropertiesNodes()
        {
            var properties = new GameObject("Properties");
            properties.transform.parent = m_cachedTransform;

            var positionGo = new GameObject("Position property of " + m_movableName);
            positionGo.transform.parent = properties.transform;
            var positionProperty = positionGo.AddComponent<ScalarProperty>();

            var speedGo = new GameObject("Speed property of " + m_movableName); 
            speedGo.transform.parent = properties.transform;
            var speedProperty = speedGo.AddComponent<ScalarProperty>();

            m_reactionDriver.m_speedProperty = speedProperty;
            m_reactionDriver.m_positionProperty = positionProperty;
        }

        /// <summary>
        /// Adds the driver to the root and points it at m_movable. It then makes a Reactions node
        /// holding one CompoundReaction child for each event: movement period start and finish,
        /// forward and backward start and stop, fully opened and fully closed.
        /// </summary>
        private void CreateMovableReactionDriver()
        {
            m_reactionDriver = m_movableGameobject.AddComponent<MovableReactionDriver>();
            m_reactionDriver.m_movable = m_movable;

            var reactionsObject = new GameObject("Reactions");
            reactionsObject.transform.parent = m_movableGameobject.transform;
            var reactionsTransform = reactionsObject.transform;

            var movementPeriodStart = new GameObject("reactions when " + m_movableName + " movement started");
            movementPeriodStart.transform.parent = reactionsTransform;
            var movementPeriodStartCompoundReaction = movementPeriodStart.AddComponent<CompoundReaction>();

            var movementPeriodFinish = new GameObject("reactions when " + m_movableName + " movement finished");
            movementPeriodFinish.transform.parent = reactionsTransform;
            var movementPeriodFinishCompoundReaction = movementPeriodFinish.AddComponent<CompoundReaction>();

            var forwardsMovementStarted = new GameObject("reactions when " + m_movableName + " forward movement started");
            forwardsMovementStarted.transform.parent = reactionsTransform;
            var forwardsMovementStartedCompoundReaction = forwardsMovementStarted.AddComponent<CompoundReaction>();

            var forwardsMovementStopped = new GameObject("reactions when " + m_movableName + " forward movement stopped");
            forwardsMovementStopped.transform.parent = reactionsTransform;
            var forwardsMovementStoppedCompoundReaction = forwardsMovementStopped.AddComponent<CompoundReaction>();

            var backwardsMovementStarted = new GameObject("reactions when " + m_movableName + " backward movement started");
            backwardsMovementStarted.transform.parent = reactionsTransform;
            var backwardsMovementStartedCompoundReaction = backwardsMovementStarted.AddComponent<CompoundReaction>();

            var backwardsMovementStopped = new GameObject("reactions when " + m_movableName + " backward movement stopped");
            backwardsMovementStopped.transform.parent = reactionsTransform;
            var backwardsMovementStoppedCompoundReaction = backwardsMovementStopped.AddComponent<CompoundReaction>();

            var openedReactions = new GameObject("reactions when " + m_movableName + " movable is fully opened");
            openedReactions.transform.parent = reactionsTransform;
            var openedReactionsCompoundReaction = openedReactions.AddComponent<CompoundReaction>();

            var closedReactions = new GameObject("reactions when " + m_movableName + " movable is fully closed");
            closedReactions.transform.parent = reactionsTransform;
            var closedReactionsCompoundReaction = closedReactions.AddComponent<CompoundReaction>();

            // Each node's descriptive name and the driver field it is assigned to must stay
            // paired. Otherwise the wrong reactions fire for an event.
            m_reactionDriver.m_movementPeriodStarted = movementPeriodStartCompoundReaction;
            m_reactionDriver.m_movementPeriodFinished = movementPeriodFinishCompoundReaction;
            m_reactionDriver.m_forwardsMovementStarted = forwardsMovementStartedCompoundReaction;
            m_reactionDriver.m_forwardsMovementStopped = forwardsMovementStoppedCompoundReaction;
            m_reactionDriver.m_backwardsMovementStarted = backwardsMovementStartedCompoundReaction;
            m_reactionDriver.m_backwardsMovementStopped = backwardsMovementStoppedCompoundReaction;
            m_reactionDriver.m_opened = openedReactionsCompoundReaction;
            m_reactionDriver.m_closed = closedReactionsCompoundReaction;
        }

        /// <summary>
        /// Creates four empty axis nodes under Movement Axes: input and output, slide and pivot. No
        /// components are added and no other step here refers to them.
        /// </summary>
        private void CreateMovementAxesNodes()
        {
            var movementAxes = new GameObject("Movement Axes");
            movementAxes.transform.parent = m_cachedTransform;

            var inputSlide = new GameObject("Input Slide Axis");
            inputSlide.transform.parent = movementAxes.transform;

            var inputPivot = new GameObject("Input Pivot Axis");
            inputPivot.transform.parent = movementAxes.transform;

            var outputSlide = new GameObject("Output Slide Axis");
            outputSlide.transform.parent = movementAxes.transform;

            var outputPivot = new GameObject("Output Pivot Axis");
            outputPivot.transform.parent = movementAxes.transform;
        }

        private void AddMovableComponent()
        {
            // The name reflects the chosen enums. For example, asTurn input and asSlide output
            // give "Movable: input (asTurn), output (asSlide)".
            var name = string.Format("Movable: input ({0}), output ({1})", m_inputType.ToString(), m_outputType.ToString());
            var gameObject = new GameObject(name);
            gameObject.transform.parent = m_cachedTransform;

            var input = AddInputInterpretationType(gameObject);
            var output = AddOutputInterpretationType(gameObject);

            m_movable = gameObject.AddComponent<Movable>();
            m_movable.SetInput(input);
            // The output is linked only after the Movable exists, because SetMovable takes it as
            // its argument.
            output.SetMovable(m_movable);
        }

        /// <summary>
        /// asSlide adds OutputAsSlide and asTurn adds OutputAsTurn. A value outside both cases
        /// returns null.
        /// </summary>
        private LinearOutput AddOutputInterpretationType(GameObject target)
        {
            LinearOutput output = null;

            switch (m_outputType)
            {
                case OutputType.asSlide:
                    output = target.AddComponent<OutputAsSlide>();
                    break;
                case OutputType.asTurn:
                    output = target.AddComponent<OutputAsTurn>();
                    break;
            }

            return output;
        }

        /// <summary>
        /// asTurn adds InterpretDragAsTurn and asSlide adds InterpretDragAsSlide. A value outside
        /// both cases returns null.
        /// </summary>
        private LinearInput AddInputInterpretationType(GameObject target)
        {
            LinearInput input = null;

            switch (m_inputType)
            {
                case InputType.asTurn:
                    input = target.AddComponent<InterpretDragAsTurn>();
                    break;
                case InputType.asSlide:
                    input = target.AddComponent<InterpretDragAsSlide>();
                    break;
            }

            return input;
        }

        /// <summary>
        /// Reuses a child of m_sceneParent named "&lt;name&gt; Movable Logic" if one exists.
        /// Otherwise it creates that child.
        /// </summary>
        private void CreateMovableParentNode()
        {
            var existingRoot = m_sceneParent.FindChild(m_movableName + " Movable Logic");

            if (existingRoot == null)
            {
                m_movableGameobject = new GameObject();
                m_movableGameobject.name = m_movableName + " Movable Logic";
                m_movableGameobject.transform.parent = m_sceneParent;
                // Only a newly created root is moved to the parent's origin; a reused root keeps
                // its position.
                m_movableGameobject.transform.localPosition = Vector3.zero;
                m_cachedTransform = m_movableGameobject.transform;
            }
            else
            {
                m_movableGameobject = existingRoot.gameObject;
                m_cachedTransform = m_movableGameobject.transform;
            }
        }
    }
}
