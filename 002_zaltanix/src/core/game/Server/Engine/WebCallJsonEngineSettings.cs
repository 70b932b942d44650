/*
 * Serializable settings that hold a send delay and a receive delay.
 */
using UnityEngine;

namespace Zaltanix.Core.Game.Server.Engine
{
	[System.Serializable]
	public class WebCallJsonEngineSettings
	{
	    public float SendDelay;
	    public float ReceiveDelay;
	}
}
