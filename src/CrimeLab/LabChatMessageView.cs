using Belviro;
using Belviro.Core;
using Belviro.Localisation;
using UnityEngine;

namespace CrimeLab
{
    public class LabChatMessageView : MonoBehaviour
    {
        #region Fields

        public CrimeLab.Dialog.Participant Partipant;
        public UIWidget Container;
        public UILabel Body;
        public UILabel Title;

        public Reaction AppearReaction;

        #endregion Fields

        #region Methods

        public void Initialise(LabChatMessage message)
        {
            var localisation = SingletonManager.Get<LocalisationBehaviour>();

            // Get localised strings - if add does not exist it should return the same string passed
            // as an arguement.
            var call = localisation.GetText(message.LocalisationName);
            var name = localisation.GetText(Partipant.m_name);

            // Guard against empty strings still not returning the raw string
            if(string.IsNullOrEmpty(call))
            {
                call = message.LocalisationName;
            }

            if(string.IsNullOrEmpty(name))
            {
                name = Partipant.m_name;
            }

            // Apply strings.
            Body.text  = call;
            Title.text = name;
        }

        #endregion Methods
    }
}
