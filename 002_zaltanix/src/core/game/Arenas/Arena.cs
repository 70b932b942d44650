/*
 * Wraps an ArenaStaticModel. The Elo bounds and gacha id are read live from the template, and
 * setting Id writes straight into that shared template object.
 */
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Core.Game.Arenas
{
    public class Arena : IModel
    {
        public ArenaStaticModel Template { get; private set; }

        public string Id
        {
            get => Template.id;
            set => Template.id = value;
        }

        public int MinElo => Template.min_elo;
        public int MaxElo => Template.max_elo;
        public string GachaOnWinId => Template.gacha_on_win;


        public Arena(ArenaStaticModel template)
        {
            Template = template;
        }
    }

    public class ArenaStaticModel
    {
        public string id;
        public int min_elo;
        public int max_elo;
        public string gacha_on_win;
    }
}
