using UnityEngine;
using Zenject;
using zaltanix.corebase;

namespace Player
{
    /// <summary>The game data: static and dynamic models, warehouses.</summary>
    public class DataPart : HostPart
    {
        public override void BindProject(DiContainer container, Transform project)
        {
            // Until the data installers are in the build, the Kernel's static model is empty.
            container.Bind<IGameStaticModel>().FromMethod(ctx => null);
        }
    }
}
