/*
 * Completes every purchase at once as a success with empty receipt and signature and marks the
 * account as a test account, so the retry loop sees SUCCESS on its first check.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace zaltanix.inapp
{
    public class NativeInAppSystemOther : NativeInAppSystem
    {
        protected override void DoPurchase(string productId)
        {   			
			lastPurchaseResult = PURCHASE_RESULT.IN_PROCESS;
			OnPurchaseFinished(true, "");
		}

		private void OnPurchaseFinished (bool isSuccess, string message)
        {
			receipt = "";
			signature = "";
			isTestAccount = true;
			if (isSuccess)
            {
                lastPurchaseResult = PURCHASE_RESULT.SUCCESS;
            }
			else
            {
				lastPurchaseResult = PURCHASE_RESULT.ERROR;
			}
		}		
	}
}
