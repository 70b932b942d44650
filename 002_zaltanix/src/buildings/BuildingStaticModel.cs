/*
 * Shared per-type building definition whose array fields each hold one entry per level, read by
 * Building through a clamped index. Building takes its MaxLevel from build_duration's length and
 * truncates the double-typed amounts to int.
 */
using UnityEngine;

namespace zaltanix.buildings
{
    public class BuildingStaticModel
    {
        public string id;
        public string name;

        public int width;
        public int height;
        public string category;
        public string worker_required;


        public string[] build_resource_1;
        public double[] build_cost_1;

        public string[] build_resource_2;
        public double[] build_cost_2;

        public double[] build_duration;
        public int[] experience_reward;

        /// <summary>
        /// Unlike the other arrays, max_per_main_building_level is indexed by the main building's
        /// level.
        /// </summary>
        public int[] main_building_requeriment;
        public int[] max_per_main_building_level;

        public string[] resource_produced;
        public double[] resource_production;
        public double[] resource_storage;

        public int[] boost_cost;
        public int boost_duration;
        public double boost_factor;

        public bool produce_when_full;
    }
}
