/*
 * Static chest template: gacha reference, time_to_open, icon and display name.
 */
namespace zaltanix.corebase
{
    public class ChestStaticModel
    {
        public string id;
        public string gacha;
        public int time_to_open;
        public string icon;
        public string name;
    }
}
