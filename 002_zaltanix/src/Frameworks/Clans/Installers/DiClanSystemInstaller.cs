/*
 * Registers the clan feature in the Zenject container: model factories, the member JSON converter,
 * the clan warehouse, the clan system and one factory per server request. The singletons are
 * shared through every interface they implement, while the factories produce a fresh object on
 * each Create call.
 */
using Zaltanix.Frameworks.Clans.Calls;
using Zaltanix.Frameworks.Clans.Json;
using Zaltanix.Frameworks.Clans.Model;
using Zaltanix.Frameworks.Clans.Systems;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Installers
{
    public class DiClanSystemInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // Models constructors
            Container.BindFactory<IClan, ClanFactory>().To<Clan>();
            // With the line above, ClanFactory.Create returns a new Clan and
            // ClanMemberFactory.Create returns a new ClanMember, each typed as its interface. The
            // member converter depends on the second factory.
            Container.BindFactory<IClanMember, ClanMemberFactory>().To<ClanMember>();

            // JSON converters
            Container.BindAllInterfacesAndSelf<ClanMemberJsonCreationConverter>().To<ClanMemberJsonCreationConverter>()
                .AsSingle();

            // Warehouses
            Container.BindAllInterfacesAndSelf<Clans.Warehouses.ClanWarehouse>().To<Clans.Warehouses.ClanWarehouse>()
                .AsSingle();

            // Clan System
            Container.BindAllInterfacesAndSelf<ClanSystem>().To<ClanSystem>().AsSingle();

            // Calls factories
            Container.BindFactory<CallCreateClan, CallCreateClan.Factory>();
            // Each request factory injects the new call, which runs its OnInject and sets the
            // command before parameters are added.
            Container.BindFactory<CallJoinClan, CallJoinClan.Factory>();
            Container.BindFactory<CallFindClan, CallFindClan.Factory>();
            Container.BindFactory<CallFindClanSuggestions, CallFindClanSuggestions.Factory>();
            Container.BindFactory<CallGetClanInfo, CallGetClanInfo.Factory>();
            Container.BindFactory<CallKickPlayerFromClan, CallKickPlayerFromClan.Factory>();
            Container.BindFactory<CallLeaveClan, CallLeaveClan.Factory>();
            Container.BindFactory<CallUpdateClanDetails, CallUpdateClanDetails.Factory>();
        }
    }
}
