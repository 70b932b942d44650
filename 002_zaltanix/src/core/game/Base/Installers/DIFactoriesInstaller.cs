/*
 * Registers ChatFactory as the single shared IFactory<ChatMessage> for the container this Zenject
 * installer runs in.
 */
using zaltanix.core.game.chat;
using zaltanix.corebase.Factories;
using Zenject;

namespace Zaltanix.Core.Game.Base.Installers
{
    public class DIFactoriesInstaller :  MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IFactory<ChatMessage>>().To<ChatFactory>().AsSingle();
        }
    }   
}
