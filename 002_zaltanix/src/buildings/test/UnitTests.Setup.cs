namespace zaltanix.buildings.test
{
    /// <summary>
    /// The part of the rules tests that holds their fixture: before each test, a controller at
    /// time 0 with the "TAVERN" template (levels 0 to 2) and the resources gold, gems (premium)
    /// and time (a second of building costs 1/60 gem).
    /// </summary>
    public partial class UnitTests
    {
        public zaltanix.buildings.BuildingsController controller;

        /// <summary>
        /// The same object as controller.resources.
        /// </summary>
        public zaltanix.resources.ResourcesWarehouse resources;

        public override void setup()
        {
            controller = new zaltanix.buildings.BuildingsController();
            controller.UpdateTime(0);
            BuildingStaticModel tavern = new BuildingStaticModel();
            tavern.id = "TAVERN";
            tavern.name = "Tavern";
            tavern.build_resource_1 = new[] { "gold", "gold", "gold" };
            tavern.build_cost_1 = new double[] { 100, 200, 400 };
            tavern.build_resource_2 = new[] { "gems", "gems", "gems" };
            tavern.build_cost_2 = new double[] { 0, 0, 0 };
            tavern.build_duration = new double[] { 60, 120, 240 };
            tavern.experience_reward = new[] { 10, 20, 40 };
            tavern.main_building_requeriment = new[] { 0, 0, 0 };
            tavern.max_per_main_building_level = new[] { 1, 1, 1 };
            tavern.resource_produced = new[] { "gold", "gold", "gold" };
            tavern.resource_production = new double[] { 60, 120, 240 };
            tavern.resource_storage = new double[] { 100, 200, 400 };
            tavern.boost_cost = new[] { 5, 10, 20 };
            tavern.boost_duration = 600;
            tavern.boost_factor = 2;
            controller.buildings_templates.@set(tavern.id, tavern);
            resources = controller.resources;
            resources.InitWithArray(new haxe.root.Array(new object[]
            {
                new zaltanix.resources.ResourceStaticModel { id = "gold", conversion_to_premium = 0.01 },
                new zaltanix.resources.ResourceStaticModel { id = "gems", premium = true, conversion_to_premium = 1 },
                new zaltanix.resources.ResourceStaticModel { id = "time", conversion_to_premium = 1.0 / 60 },
            }));
        }
    }
}
