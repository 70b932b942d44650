/*
 * Registers Character with Zenject and makes requests for the three-argument character factory
 * interface resolve to CharacterFactory.
 */
using Zaltanix.Frameworks.MVC;

using Zenject;

namespace zaltanix.game
{
    using corebase;
    using core.model.character;

    public class DICharacterInstaller : MonoInstaller<DICharacterInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<Character>();
            Container.Bind<ICharacterFactory<Character, CharacterStaticModel, CharacterDynamicModel>>().To<CharacterFactory>();
        }
    }
}
