/*
 * Configures the generic score-provider manager for Amazon GameCircle with a PlayerPrefs
 * authentication key, a provider name and an auto-login setting of true. The base class, not this
 * one, acts on these values.
 */
using Belviro.Core;
using Belviro.Network.Analytics;
using Belviro.Social.Common;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Belviro.Social.GameCircle
{
    public class AmazonGameCircleManager : SocialScoreProviderManagerBase<SocialScoreProviderBase>
    {
        public AmazonGameCircleManager()
        {
            
        }

        public override string PlayerPrefsAuthenticationKey
        {
            get
            {
                return "GameCircleHasAuthenticated";
            }
        }

        public override string ProviderName
        {
            get { return "AmazonGameCircleManager"; }
        }

        protected override bool ShouldAutoLogin { get { return true; } }
    }
}
