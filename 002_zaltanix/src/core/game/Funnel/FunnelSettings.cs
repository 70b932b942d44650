/*
 * Serialized funnel names that the funnel installer binds for injection.
 */
using System;

namespace Zaltanix.Core.Game.Funnel
{
	[Serializable]
	public class FunnelSettings
	{
		public string[] funnelNames;
	}
}
