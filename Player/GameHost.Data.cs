using UnityEngine;
using zaltanix.corebase;

namespace Player
{
    public sealed partial class GameHost
    {
        partial void BindProjectParts(Transform project)
        {
            // Until the data installers are in the build, the Kernel's static model is empty.
            Container.Bind<IGameStaticModel>().FromMethod(ctx => null);
        }
    }
}
