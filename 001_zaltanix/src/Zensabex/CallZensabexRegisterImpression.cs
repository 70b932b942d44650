using zaltanix.coreserver.calls;
using Newtonsoft.Json;
using Zenject;

namespace Zaltanix.Zensabex
{
	//NOTE: This class has been generated automatically by the Server Proxy Generator. DO NOT TOUCH IT!

	public class CallZensabexRegisterImpression : CallBase
	{
		[Inject]
		public zaltanix.coreserver.CoreServerSettings serverSettings;

		/// <summary>
		/// Runs after serverSettings is injected, adding the session before any campaign id is set.
		/// </summary>
		[Inject]
		public void OnInject()
		{
			AddParameter("session", serverSettings.session);
			command = "/Zensabex/RegisterImpression";
		}

		[JsonIgnore]
		public string campaignID
		{
			set { AddParameter("campaignId", value); }
		}
	}
}
