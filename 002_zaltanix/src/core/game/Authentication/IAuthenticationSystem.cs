using System;

namespace Zaltanix.Core.Game.Authentication
{
	/// <summary>
	/// Sign-in with the platform's social network (Google Play, Game Center, or forced in the editor).
	/// </summary>
	public interface IAuthenticationSystem
	{
		string SocialNetworkName { get; }

		void Authenticate(Action<string> onSucceed, Action<string> onError);

		bool IsAuthenticated();

		string GetUserId();

		void SignOff();
	}
}
