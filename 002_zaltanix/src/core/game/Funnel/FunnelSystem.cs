using zaltanix.corebase.user;
using Zenject;

namespace Zaltanix.Core.Game.Funnel
{
	/// <summary>
	/// The funnel the local player belongs to: the user model's funnel index into the settings' names.
	/// </summary>
	public class FunnelSystem
	{
		[Inject]
		private FunnelSettings _settings = null;

		[Inject(Id = "localplayer")]
		private UserModel _userModel = null;

		public string FunnelId
		{
			get { return _settings.funnelNames[_userModel.funnel]; }
		}
	}
}
