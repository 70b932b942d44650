/*
 * Unity store subclass whose Initialize runs the base setup and then RequestInAppsData, which in
 * the base version clears areNativeInAppsLoaded.
 */
using Zaltanix.Core.Analytics;
using zaltanix.corebase;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace zaltanix.inapp
{ 
    public partial class NativeInAppSystemUnity : NativeInAppSystem
    {
        private Dictionary<string, string> _introductory_info_dict;

        [Inject]
        private IGameStaticModel _gameStaticModel;

        
        [Inject]
        private IAnalyticsProvider _analyticsProvider = null;

        public override void Initialize()
        {
            // Must come first so settings and the product dictionaries exist before products are
            // requested.
            base.Initialize();
            RequestInAppsData(); // the store's products: without them every purchase failed at once
        }

        private void SetNativeInApps()
        {
            return;             
        }
    }
}
