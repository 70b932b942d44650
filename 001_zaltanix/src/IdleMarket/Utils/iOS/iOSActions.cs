/*
 * PlayMaker actions under the iOS category. The review action turns its FSM string inputs into a
 * title and a message through Language.Get, with "UI" as the second argument. It passes them with
 * the app id to RequestReview and finishes the state straight away, without waiting on any
 * callback.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Utils.iOS
{
    [ActionCategory("iOS")]
    public abstract class iOSAction : FsmStateAction
    {
        #region Private
    
        protected iOSAction()
        {

        }
        
        #endregion
    }

    public class AskForAppStoreReview : iOSAction
    {
        #region Controls

        public FsmString TitleKey;
        public FsmString MessageKey;
        public FsmString AppId;
        
        #endregion

        #region FsmStateAction

        public override void OnEnter()
        {
            string title = Language.Get(TitleKey.Value, "UI");
            string message = Language.Get(MessageKey.Value, "UI");
            
            RequestReview(title, message, AppId.Value);
            Finish();
        }
        
        #endregion
        
        #region Public
        
        public void RequestReview(string title, string message, string iTunesAppId)
        {
        }
        
        #endregion
    }
}
