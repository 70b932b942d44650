/*
 * PlayMaker actions under the Android category that receive ReviewSystem through Zenject
 * injection. The review action sets the persisted ask-on-shop-build flag, then asks for a review
 * and finishes only when the review flow calls back.
 */
using Zaltanix.IdleMarket.Utils;
using HutongGames.PlayMaker;
using Zenject;

namespace Zaltanix.IdleMarket.Utils.Android
{
    [ActionCategory("Android")]
    public abstract class AndroidActions : FsmStateAction
    {
        #region Query

        [Inject] protected ReviewSystem ReviewSystem { get; private set; }
        
        #endregion

        #region Private
    
        protected AndroidActions()
        {

        }
        
        #endregion
    }

    public class AskForGooglePlayReview : AndroidActions
    {
        #region FsmStateAction

        public override void OnEnter()
        {
            ReviewSystem.HasToAskForReviewOnShopBuild = true;
            ReviewSystem.AskForReview(() => { Finish(); });
        }
        
        #endregion
    }
}
