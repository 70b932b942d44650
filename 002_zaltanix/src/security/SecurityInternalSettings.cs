/*
 * Holds one compile-time string constant, KEY, for the security namespace.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace zaltanix.security {
	public class SecurityInternalSettings
	{

		public const string KEY = "YOUR_SECURITY_KEY";

	}
}
