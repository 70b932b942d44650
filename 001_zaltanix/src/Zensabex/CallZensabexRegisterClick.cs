using zaltanix.coreserver.calls;
using Newtonsoft.Json;
using Zenject;

namespace Zaltanix.Zensabex
{
	//NOTE: This class has been generated automatically by the Server Proxy Generator. DO NOT TOUCH IT!

	public class CallZensabexRegisterClick : CallBase
	{
		[Inject]
		public zaltanix.coreserver.CoreServerSettings serverSettings;

		/// <summary>
		/// The session parameter must be added after injection, since serverSettings is not set
		/// before then.
		/// </summary>
		[Inject]
		public void OnInject()
		{
			AddParameter("session", serverSettings.session);
			command = "/Zensabex/RegisterClick";
		}

		[JsonIgnore]
		public string campaignID
		{
			set { AddParameter("campaignId", value); }
		}
	}
}
