using System.Collections.Generic;
using Player;
using UnityEngine;
using Xunit;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.VIP;
using Assert = Xunit.Assert;

namespace Game.Tests
{
    /// <summary>Leftovers: the VIP guest's walk.</summary>
    public class Leftovers2Tests
    {
        [Fact]
        public void AParkedVipsGuestStepsOutWithoutErrorAndWalksTheVipPathToItsExit()
        {
            var errors = new List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type != LogType.Log && type != LogType.Warning) errors.Add(text); };
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            MarketSystem market = host.Find<GameplaySystem>().MarketSystem;
            market.GetModel().money = market.GetModel().zones["FRUIT"].BuildCost;
            Assert.True(market.LevelUpGenerator("FRUIT"));
            market.DisableCarSpawn();
            ServerPart.LocalServer.VipGemsPrize = 0;   // a cash reward: the shops' path
            IronSource.Agent.SetVideoAvailable(true);
            VIPSystem vips = host.SceneContainer(GameHost.MarketSceneName).Resolve<VIPSystem>();
            Assert.True(host.WaitUntil(() => !vips.IsVIPZoneAvailable, 400f), "no VIP car came");
            PeopleModel guest = vips.FindPerson(vips.NewestVIPClientId).GetModel();
            Application.logMessageReceived += log;
            try
            {
                Assert.True(host.WaitUntil(() => guest.status == PeopleModel.eStatus.VIP_PATH, 60f), "the guest never stepped out");
                Assert.True(host.WaitUntil(() => guest.status == PeopleModel.eStatus.EXIT, 60f), "the guest never walked the path");
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            Assert.Empty(errors);
        }
    }
}
