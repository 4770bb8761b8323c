/*
 * Configures a Game Center score provider manager with its PlayerPrefs authentication key and
 * provider name. All other behaviour is inherited.
 */
using Belviro.Social.Common;

namespace Belviro.Social.GameCenter {
public class GameCenterManager : SocialScoreProviderManagerBase<SocialScoreProviderBase> {
	#region Protected Parts
	public override string PlayerPrefsAuthenticationKey {
		get { return "GameCenterHasAuthenticated"; }
	}

	public override string ProviderName {
		get { return "GameCenterManager"; }
	}
	#endregion

	#region Public Parts
	#endregion

	#region Private Parts
	#endregion
}
}
