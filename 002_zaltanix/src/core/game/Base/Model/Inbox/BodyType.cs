/*
 * Message body with text, an array of gacha prize models and string extras; extra starts as an
 * empty dictionary.
 */
using System.Collections.Generic;
using zaltanix.coreserver.calls.gachas;
using Newtonsoft.Json;

namespace Zaltanix.Core.Game.Base.Model.Inbox
{
    public class BodyType
    {
        public TextType text;
        public GachaPrizesModel[] loot;
        public Dictionary<string, string> extra = new Dictionary<string, string>();
    }
}
