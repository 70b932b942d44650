/*
 * Pairs a chest's player state with its static template. ChestFactory lets Zenject create
 * instances, which stay empty until Init sets both parts.
 */
using Zenject;

namespace zaltanix.corebase
{
    public class ChestModel
    {
        public ChestDynamicModel data { get; private set; }
        public ChestStaticModel template { get; private set; }

        public void Init(ChestDynamicModel newData, ChestStaticModel newTemplate)
        {
            data = newData;
            template = newTemplate;
        }
    }

    public class ChestFactory : Factory<ChestModel> { }
}
