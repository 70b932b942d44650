/*
 * Pairs a character id with the production boost factor that character provides.
 */
namespace zaltanix.characters
{
    public class Worker
    {
        public string character_id;
        public double production_boost_factor;

        public Worker(string id, double production_boost)
        {
            character_id = id;
            production_boost_factor = production_boost;
        }
    }
}
