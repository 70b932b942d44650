/*
 * Builds the server call that refreshes sales. Zenject injects the local player models and the
 * server settings, then calls OnInject, which sets the command and adds the session parameter.
 */
namespace Zaltanix.Core.Game.Server.Calls.InApp.Sales
{
    using zaltanix.corebase;
    using zaltanix.corebase.user;
    using zaltanix.coreserver;
    using zaltanix.coreserver.calls;
    using Zenject;

    public class CallRefreshSales : CallBase
    {
        [Inject(Id = "localplayer")]
        public UserModel player;

        [Inject]
        CoreServerSettings serverSettings;

        [Inject(Id = "localplayer")]
        public IGameDynamicModel dynamicData;
        public bool noSales;

        [Inject]
        public virtual void OnInject()
        {
            command = "Sales/Refresh";
            // This relies on Zenject filling serverSettings before it calls [Inject] methods,
            // since field injection runs first.
            AddParameter("session", serverSettings.session);
        }

        public class Factory : CallCreator<CallRefreshSales>
        {
        }
    }
}
