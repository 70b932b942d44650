/*
 * Holds one statistic under an id with an integer and a string value; GetStringValue returns the
 * integer as text only when string_value is exactly empty, so a null string is returned as null.
 */
using Newtonsoft.Json;
using Zaltanix.Core.Game.Base.Model;

namespace Zaltanix.Core.Game.Base.Model.Statistics
{
    public class StatisticsDynamicModel
    {
        public string id;
        public int int_value;
        public string string_value;

        public int GetIntValue()
        {
            return int_value;
        }

        public string GetStringValue()
        {
            if(string_value == "")
                return int_value.ToString();

            return string_value;
        }
    }
}
