using UnityEngine;
using Belviro;
using Belviro.Core;

namespace CrimeLab.FrontEnd
{
	/// <summary>
	/// A social network's log-in button in the options menu: shown only while the network's manager service runs.
	/// </summary>
	public class OptionMenuSocialButtonLogic : MonoBehaviour
	{
		[SerializeField] private string	m_managerName;	// the type name of the network's manager service, e.g. RSFacebookManager

		private SingletonBehaviour Manager
		{
			get
			{
				SingletonBehaviour manager = null;
				SingletonManager.IterateServices(service => { if (service.GetType().Name == m_managerName) manager = service; });
				return manager;
			}
		}

		private void Start()
		{
			gameObject.SetActive(Manager != null);
		}

		public void OnButtonPressed(GameObject go)
		{
			// Logging in and out goes through the manager as a social provider, which the social managers bring.
			Logging.Log("OptionMenuSocialButtonLogic: " + m_managerName + (Manager != null ? " pressed" : " is not running"));
		}
	}
}
