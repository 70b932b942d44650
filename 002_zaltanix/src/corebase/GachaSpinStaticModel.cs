/*
 * Static settings for one gacha spin offer: an active flag, store placement, a start and end date,
 * the free_every_minutes interval, a gacha id, and a resource with an amount.
 */
using System;

namespace zaltanix.corebase
{
    public class GachaSpinStaticModel
    {
        public string id;
        public bool active;
        public bool show_timer;
        public string store_location;
        public bool store_highlighted;
        public DateTime start_date;
        public DateTime end_date;
        public int free_every_minutes;
        public string gacha;
        public string resource;
        public int amount;
    }
}
