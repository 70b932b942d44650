using zaltanix.coreserver.calls;
using Newtonsoft.Json;
using Zenject;

namespace Zaltanix.Zensabex
{
	//NOTE: This class has been generated automatically by the Server Proxy Generator. DO NOT TOUCH IT!

	public class CallZensabexRegisterClickInstall : CallBase
	{
		[Inject]
		public zaltanix.coreserver.CoreServerSettings serverSettings;

		/// <summary>
		/// Session and command are set once injection has filled serverSettings; resolve this call
		/// through the container.
		/// </summary>
		[Inject]
		public void OnInject()
		{
			AddParameter("session", serverSettings.session);
			command = "/Zensabex/RegisterClickInstall";
		}

		[JsonIgnore]
		public string campaignID
		{
			set { AddParameter("campaignId", value); }
		}
	}
}
