/*
 * Asset that holds one scripted tutorial message. It stores the text, whether to continue to a
 * next message or finish, the box collider and camera identities the message points at, and the
 * message prefab.
 */
using Belviro.Core;
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class ScriptedMessage : ScriptableObject
  {
    [SerializeField]
    private string m_text;
    [SerializeField]
    private ScriptedMessage.Continuation m_continuation;
    [SerializeField]
    private RuntimeIdentity m_boxCollider;
    [SerializeField]
    private RuntimeIdentity m_colliderSeenFromCamera;
    [SerializeField]
    private TutorialMessage m_prefab;

    public string Text
    {
      get
      {
        return this.m_text;
      }
    }

    public ScriptedMessage.Continuation ContinuationMode
    {
      get
      {
        return this.m_continuation;
      }
    }

    public BoxCollider BoxCollider
    {
      get
      {
        // Returns null when the identity is unset, when it has no claimant, or when the claimant
        // has no BoxCollider.
        GameObject gameObject = this.m_boxCollider == null ? null : this.m_boxCollider.CurrentClaimant;
        return gameObject == null ? null : gameObject.GetComponent<BoxCollider>();
      }
    }

    public Camera ColliderSeenFromCamera
    {
      get
      {
        return this.m_colliderSeenFromCamera.CurrentClaimant.GetComponent<Camera>();
      }
    }

    public TutorialMessage Prefab
    {
      get
      {
        return this.m_prefab;
      }
    }

    public void Start()
    {
      // Throws when no prefab is assigned, and names the asset in the error message.
      if (this.Prefab == null)
        throw new System.ApplicationException(string.Format("Prefab must be set on \"{0}\"", this.name));
    }

    public enum Continuation
    {
      NEXT,
      DONE,
    }
  }
}
