/*
 * A task that, when started, tags analytics with the local user id. On the user's first session of
 * the day, it also builds a map from each resource name in the static model to the user's current
 * amount as text. It then marks itself complete.
 */
using System.Collections.Generic;
using zaltanix.taskmanager;
using zaltanix.ui;
using Zaltanix.Core.Analytics.Events;
using Zenject;

namespace Zaltanix.Core.Analytics
{
    public class TaskTrackAppLaunch : Task
    {
        #region Dependencies

        [Inject] private IAnalyticsProvider _analyticsController;
        [Inject] private zaltanix.corebase.IGameStaticModel _gameStaticModel;
        [Inject] private zaltanix.corebase.user.UserController _userController;


        #endregion

        #region Protected methods
        protected override void DoStart()
        {
            _analyticsController.SetUserId(_gameStaticModel.LocalUserId);

            if (_userController.View.Model.isfirstSessionOfDay)
            {
                Dictionary<string, string> resourceList = new Dictionary<string, string>();
                foreach (string item in _gameStaticModel.Resources)
                {
                    // Resource names must be unique, because Dictionary.Add throws on a repeated
                    // name before Complete is reached.
                    resourceList.Add(item, _userController.GetResourceAmount(item).ToString());
                }
            }

            // Reached after both branches, so the task finishes whether or not this is the first
            // session of the day.
            Complete();
        }
        #endregion
    }
}
