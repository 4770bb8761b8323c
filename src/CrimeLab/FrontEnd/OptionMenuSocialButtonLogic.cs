using UnityEngine;
using Belviro.Core;
using Belviro.Localisation;
using Belviro.Social.Common;
using Belviro.Social.Facebook;
using Belviro.Social.GameCenter;
using Belviro.Social.GameCircle;
using Belviro.Social.GooglePlay;
using Belviro.Social.Twitter;

namespace CrimeLab.FrontEnd
{
	/// <summary>
	/// A social network's log-in button in the options menu: shown while the network works on this device, a press logs in
	/// or out, and its state label says which a press will do.
	/// </summary>
	public class OptionMenuSocialButtonLogic : MonoBehaviour
	{
		public enum Network
		{
			Twitter,
			Facebook,
			GameCenter,
			GameCircle,
			GooglePlay,
		}

		[SerializeField] private Network	m_network;
		[SerializeField] private UILabel	m_stateLabel;

		private ISocialProvider				m_provider;

		private void Start()
		{
			m_provider = Find(m_network);
			if (m_provider == null || !m_provider.IsInitialised)
			{
				gameObject.SetActive(false);
				return;
			}
			ShowState();
		}

		private static ISocialProvider Find(Network network)
		{
			switch (network)
			{
				case Network.Twitter:		return SingletonManager.Get<RSTwitterManager>();
				case Network.Facebook:		return SingletonManager.Get<RSFacebookManager>();
				case Network.GameCenter:	return SingletonManager.Get<GameCenterManager>();
				case Network.GameCircle:	return SingletonManager.Get<AmazonGameCircleManager>();
				default:					return SingletonManager.Get<GooglePlayManager>();
			}
		}

		public void OnButtonPressed(GameObject go)
		{
			if (m_provider.IsLoggedIn)
			{
				m_provider.Logout();
				ShowState();
			}
			else
			{
				m_provider.Login(success => ShowState());
			}
		}

		private void ShowState()
		{
			NGUILocaliser.Get(m_stateLabel).SetNamedTextKey(m_provider.IsLoggedIn ? "FrontEnd_Options_LogOut" : "FrontEnd_Options_LogIn");
		}
	}
}
