/*
 * Registers the RankingSettings asset assigned in the inspector with the Zenject container, so
 * RankingController receives it by injection.
 */
using UnityEngine;
using Zenject;

namespace zaltanix.ranking
{
    public class DIRankingInstaller : MonoInstaller
    {
        public RankingSettings rankingSettings;

        public override void InstallBindings()
        {
            Container.Bind<RankingSettings>().FromInstance(rankingSettings);
        }
    }
}
