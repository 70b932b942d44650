/*
 * Holds the changing state of one player's chest: its ids, its arena, whether it is opening, and
 * its open time window.
 */
using System;

namespace zaltanix.corebase
{
    public class ChestDynamicModel
    {
        public string id;
        public string templateId;
        public string arena;

        public Boolean isOpening;
        public DateTime startOpenTime;
        public DateTime finishOpenTime;

        public ChestDynamicModel() { }
    }
}
