/*
 * Exercises the buildings controller through a set of haxe.unit test cases: construction, resource
 * production, storage capacity, upgrade limits, clearing and withdrawing stored resources. Each
 * test follows the same order. It fetches the "TAVERN" template with GetTemplate and edits its
 * per-level arrays in place, then calls Create under a building key. Next it moves the clock with
 * UpdateTime or spends gems on instant actions, and checks the BuildingDynamicModel returned by
 * GetData. The tests share the controller and resources fields, which __hx_setField can assign.
 * Because each test edits the template and balances, the asserted numbers hold only for the values
 * set inside that same test.
 */
using global::System;

namespace zaltanix.buildings.test {
	public partial class UnitTests : global::haxe.unit.TestCase {
		
		/// <summary>
		/// Checks that a building produces nothing while it is still being constructed, or at the
		/// moment construction ends. Production should only build up as clock time passes after
		/// completion. Template level 0 has a 60 build duration, production 60 and storage 60, and
		/// is created under the key "WOSEL_WOSEL". At time 30 construction is unfinished, so
		/// ProduceResources must return 0. After FinishBuildInstantly an immediate ProduceResources
		/// still gives 0. At clock value 1830 it must give 30, and storedResources must match it.
		/// </summary>
		public virtual void testProduceWhileCreating() {
			string id = default(string);
			global::zaltanix.buildings.BuildingStaticModel template = default(global::zaltanix.buildings.BuildingStaticModel);
			bool success = default(bool);
			string buildingType = default(string);
			global::zaltanix.buildings.BuildingDynamicModel data = default(global::zaltanix.buildings.BuildingDynamicModel);
			id = "TAVERN";
			template = this.controller.GetTemplate(id);
			// The test stops early if the template cannot be found, because every later step
			// writes into its arrays. The DynamicObject passed to each assertion carries the test
			// name, the class name and the file name as strings, together with a number. Its
			// contents do not affect what is being checked.
			this.assertFalse(template == default(global::zaltanix.buildings.BuildingStaticModel), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProduceWhileCreating", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (2972) )}));
			// Only index 0 of each per-level array is written, so this scenario defines a single
			// level. Build costs of 0 mean Create does not depend on any resource balance. The
			// later assertions rely on the controller reading these same in-place edits, not on a
			// separate copy of the template.
			template.max_per_main_building_level[0] = 1;
			template.build_cost_1[0] = ((double) (0) );
			template.build_cost_2[0] = ((double) (0) );
			template.build_duration[0] = ((double) (60) );
			template.resource_produced[0] = "gold";
			template.resource_production[0] = ((double) (60) );
			template.resource_storage[0] = ((double) (60) );
			buildingType = "WOSEL_WOSEL";
			// The first argument is the key the building is stored under, and GetData uses that
			// same key. The second argument is the template id. The callback is passed as null, so
			// success is read only from the return value and the data object.
			success = this.controller.Create(buildingType, id, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			// The data reference is fetched once and then checked after later controller calls.
			// The assertions therefore depend on the controller changing this same object rather
			// than replacing it.
			data = this.controller.GetData(buildingType);
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProduceWhileCreating", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (2988) )}));
			// A freshly created building reports level -1 with bIsBuilding 1. The flag is an
			// integer, not a bool, so assertEquals compares it against the boxed int 1.
			this.assertEquals(((object) (-1) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProduceWhileCreating", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (2989) )}));
			this.assertEquals(((object) (1) ), ((object) (data.bIsBuilding) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProduceWhileCreating", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (2990) )}));
			// A clock value of 30 is below the 60 build duration, so construction is still
			// running. The production check that follows therefore measures a building that is not
			// finished.
			this.controller.UpdateTime(30.0);
			int produced = this.controller.ProduceResources(buildingType);
			this.assertEquals(((object) (0) ), ((object) (produced) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProduceWhileCreating", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (2996) )}));
			// The gem balance is set to exactly the value CalculateFinishPremiumCost reports for
			// this building at argument 0. FinishBuildInstantly then runs against that balance and
			// is expected to succeed.
			this.resources.Set("gems", this.controller.CalculateFinishPremiumCost(buildingType, 0));
			// Finishing instantly moves the building from level -1 to level 0 and clears
			// bIsBuilding. It does this without advancing the clock, as the two assertions below
			// confirm.
			success = this.controller.FinishBuildInstantly(buildingType, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProduceWhileCreating", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3002) )}));
			this.assertEquals(((object) (0) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProduceWhileCreating", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3003) )}));
			this.assertEquals(((object) (0) ), ((object) (data.bIsBuilding) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProduceWhileCreating", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3004) )}));
			// Right after the instant finish nothing has built up yet. Both the returned amount
			// and storedResources must be 0, even though the clock already stood at 30 during
			// construction. Time spent building is not counted as production time.
			produced = this.controller.ProduceResources(buildingType);
			this.assertEquals(((object) (0) ), ((object) (produced) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProduceWhileCreating", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3008) )}));
			this.assertEquals(((object) (0) ), ((object) (data.storedResources) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProduceWhileCreating", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3009) )}));
			// Moving the clock to 1830 must yield 30 units, which is half of the storage limit of
			// 60. The cap plays no part here, and the produced amount and the stored total are
			// equal because storage started at 0.
			this.controller.UpdateTime(1830.0);
			produced = this.controller.ProduceResources(buildingType);
			this.assertEquals(((object) (30) ), ((object) (produced) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProduceWhileCreating", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3015) )}));
			this.assertEquals(((object) (30) ), ((object) (data.storedResources) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProduceWhileCreating", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3016) )}));
		}
		
		
		/// <summary>
		/// Checks that a building whose data is inconsistent produces nothing. Its bIsBuilding flag
		/// is cleared by hand while level is still -1, so it looks finished but never reached level
		/// 0. Even after the clock moves to 3600, well past the 60 build duration, ProduceResources
		/// must return 0.
		/// </summary>
		public virtual void testProductionWithCorruptedBuilding() {
			string id = default(string);
			global::zaltanix.buildings.BuildingStaticModel template = default(global::zaltanix.buildings.BuildingStaticModel);
			bool success = default(bool);
			string buildingType = default(string);
			global::zaltanix.buildings.BuildingDynamicModel data = default(global::zaltanix.buildings.BuildingDynamicModel);
			id = "TAVERN";
			template = this.controller.GetTemplate(id);
			this.assertFalse(template == default(global::zaltanix.buildings.BuildingStaticModel), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProductionWithCorruptedBuilding", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3030) )}));
			template.max_per_main_building_level[0] = 1;
			template.build_cost_1[0] = ((double) (0) );
			template.build_cost_2[0] = ((double) (0) );
			template.build_duration[0] = ((double) (60) );
			template.resource_produced[0] = "gold";
			template.resource_production[0] = ((double) (60) );
			template.resource_storage[0] = ((double) (60) );
			buildingType = "WOSEL_WOSEL";
			success = this.controller.Create(buildingType, id, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			data = this.controller.GetData(buildingType);
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProductionWithCorruptedBuilding", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3046) )}));
			this.assertEquals(((object) (-1) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProductionWithCorruptedBuilding", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3047) )}));
			this.assertEquals(((object) (1) ), ((object) (data.bIsBuilding) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProductionWithCorruptedBuilding", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3048) )}));
			// The test writes directly into the live data object, skipping every controller
			// method, to create a state that FinishBuild or FinishBuildInstantly would never leave
			// behind: not building, yet still at level -1.
			data.bIsBuilding = 0;
			this.controller.UpdateTime(((double) (3600) ));
			// With production 60 and a long time elapsed, a building at level 0 would yield a
			// positive amount. The expected 0 shows that a level of -1 alone blocks production,
			// whatever the flag says.
			int produced = this.controller.ProduceResources(buildingType);
			this.assertEquals(((object) (0) ), ((object) (produced) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testProductionWithCorruptedBuilding", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3056) )}));
		}
		
		
		/// <summary>
		/// Checks that CalculateMaxCapacity for "gold" counts a building only at levels it has
		/// completed. During the first construction the capacity is 0. After finishing level 0 it
		/// is 60, the level 0 storage. While the upgrade to level 1 is running it stays at 60.
		/// After that upgrade finishes it becomes 120, the level 1 storage. The storage value
		/// therefore replaces the previous one rather than adding to it.
		/// </summary>
		public virtual void testCapacity() {
			string id = default(string);
			global::zaltanix.buildings.BuildingStaticModel template = default(global::zaltanix.buildings.BuildingStaticModel);
			bool success = default(bool);
			string buildingType = default(string);
			global::zaltanix.buildings.BuildingDynamicModel data = default(global::zaltanix.buildings.BuildingDynamicModel);
			id = "TAVERN";
			template = this.controller.GetTemplate(id);
			this.assertFalse(template == default(global::zaltanix.buildings.BuildingStaticModel), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3070) )}));
			template.max_per_main_building_level[0] = 1;
			template.build_cost_1[0] = ((double) (0) );
			template.build_cost_2[0] = ((double) (0) );
			template.build_duration[0] = ((double) (60) );
			template.resource_produced[0] = "gold";
			// Production is set to 0 so that no produced amount interferes with this test. Only
			// the storage column matters for capacity.
			template.resource_production[0] = ((double) (0) );
			template.resource_storage[0] = ((double) (60) );
			buildingType = "WOSEL_WOSEL";
			success = this.controller.Create(buildingType, id, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			data = this.controller.GetData(buildingType);
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3086) )}));
			this.assertEquals(((object) (-1) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3087) )}));
			this.assertEquals(((object) (1) ), ((object) (data.bIsBuilding) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3088) )}));
			// At level -1 with construction running, the building adds nothing to the "gold"
			// capacity, so the total is 0.
			int maxCapacity = this.controller.CalculateMaxCapacity("gold");
			this.assertEquals(((object) (0) ), ((object) (maxCapacity) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3092) )}));
			// The clock value 60 equals the level 0 build duration. The later success of
			// FinishBuild shows the finish is accepted once the clock reaches the duration, not
			// only after it passes it.
			this.controller.UpdateTime(((double) (60) ));
			success = this.controller.FinishBuild(buildingType);
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3097) )}));
			this.assertEquals(((object) (0) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3098) )}));
			this.assertEquals(((object) (0) ), ((object) (data.bIsBuilding) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3099) )}));
			// Once level 0 is complete, the capacity equals the level 0 resource_storage of 60.
			maxCapacity = this.controller.CalculateMaxCapacity("gold");
			this.assertEquals(((object) (60) ), ((object) (maxCapacity) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3103) )}));
			// The level 1 entries are written after the building already exists. The controller
			// must therefore look up per-level values when it needs them, rather than copying them
			// when Create runs.
			template.max_per_main_building_level[1] = 1;
			template.build_cost_1[1] = ((double) (0) );
			template.build_cost_2[1] = ((double) (0) );
			template.build_duration[1] = ((double) (60) );
			template.resource_produced[1] = "gold";
			template.resource_production[1] = ((double) (0) );
			template.resource_storage[1] = ((double) (120) );
			// Build starts an upgrade to level 1. Level stays at 0 and bIsBuilding becomes 1 until
			// FinishBuild runs.
			success = this.controller.Build(buildingType, 1, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3115) )}));
			this.assertEquals(((object) (0) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3116) )}));
			this.assertEquals(((object) (1) ), ((object) (data.bIsBuilding) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3117) )}));
			// While the upgrade is running, capacity still comes from the completed level 0, so it
			// is 60 and not the 120 of level 1.
			maxCapacity = this.controller.CalculateMaxCapacity("gold");
			this.assertEquals(((object) (60) ), ((object) (maxCapacity) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3121) )}));
			// The clock moves to 120, which gives at least the 60 duration needed for the level 1
			// build started at clock 60, so FinishBuild can succeed.
			this.controller.UpdateTime(((double) (120) ));
			success = this.controller.FinishBuild(buildingType);
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3127) )}));
			this.assertEquals(((object) (1) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3128) )}));
			this.assertEquals(((object) (0) ), ((object) (data.bIsBuilding) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3129) )}));
			// After level 1 is complete, the capacity is the level 1 storage of 120. It is not 60
			// plus 120, so storage figures do not stack across levels.
			maxCapacity = this.controller.CalculateMaxCapacity("gold");
			this.assertEquals(((object) (120) ), ((object) (maxCapacity) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testCapacity", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3133) )}));
		}
		
		
		/// <summary>
		/// Checks that instant upgrades stop at the highest level the template defines. Levels 0 to
		/// 2 are configured, the building is finished to level 0 and then BuildInstantly raises it
		/// to 1 and to 2. A request for level 3 must fail with error code 207 on lastOperation and
		/// leave level at 2.
		/// </summary>
		public virtual void testMaxUpgradeWithBuild() {
			string id = default(string);
			global::zaltanix.buildings.BuildingStaticModel template = default(global::zaltanix.buildings.BuildingStaticModel);
			bool success = default(bool);
			string buildingType = default(string);
			global::zaltanix.buildings.BuildingDynamicModel data = default(global::zaltanix.buildings.BuildingDynamicModel);
			id = "TAVERN";
			template = this.controller.GetTemplate(id);
			this.assertFalse(template == default(global::zaltanix.buildings.BuildingStaticModel), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithBuild", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3147) )}));
			template.max_per_main_building_level[0] = 1;
			template.build_cost_1[0] = ((double) (0) );
			template.build_cost_2[0] = ((double) (0) );
			template.build_duration[0] = ((double) (60) );
			template.resource_produced[0] = "gold";
			template.resource_production[0] = ((double) (0) );
			template.resource_storage[0] = ((double) (60) );
			// Levels 1 and 2 copy the settings of level 0. Any failure at level 3 therefore comes
			// from the missing level entry, not from costs or durations.
			template.max_per_main_building_level[1] = 1;
			template.build_cost_1[1] = ((double) (0) );
			template.build_cost_2[1] = ((double) (0) );
			template.build_duration[1] = ((double) (60) );
			template.resource_produced[1] = "gold";
			template.resource_production[1] = ((double) (0) );
			template.resource_storage[1] = ((double) (60) );
			template.max_per_main_building_level[2] = 1;
			template.build_cost_1[2] = ((double) (0) );
			template.build_cost_2[2] = ((double) (0) );
			template.build_duration[2] = ((double) (60) );
			template.resource_produced[2] = "gold";
			template.resource_production[2] = ((double) (0) );
			template.resource_storage[2] = ((double) (60) );
			// The test supplies 100 gems before using the instant methods, so a lack of gems does
			// not cause failures when the tests run.
			this.resources.Set("gems", 100);
			buildingType = "TEST_BUILDING";
			success = this.controller.Create(buildingType, id, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			data = this.controller.GetData(buildingType);
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithBuild", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3180) )}));
			this.assertEquals(((object) (-1) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithBuild", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3181) )}));
			// Only the initial construction can take the building from -1 to 0. BuildInstantly is
			// used only from level 0 onward.
			success = this.controller.FinishBuildInstantly(buildingType, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithBuild", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3185) )}));
			this.assertEquals(((object) (0) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithBuild", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3186) )}));
			// BuildInstantly moves straight to the requested level in one call, with no
			// FinishBuild needed afterwards. Level becomes 1 at once.
			success = this.controller.BuildInstantly(buildingType, 1, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithBuild", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3190) )}));
			this.assertEquals(((object) (1) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithBuild", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3191) )}));
			success = this.controller.BuildInstantly(buildingType, 2, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithBuild", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3195) )}));
			this.assertEquals(((object) (2) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithBuild", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3196) )}));
			// Level 3 has no template entry set in this test, so the request must be refused.
			success = this.controller.BuildInstantly(buildingType, 3, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			this.assertFalse(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithBuild", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3200) )}));
			// Failures are reported through the controller's lastOperation rather than by an
			// exception. Its errorCode must be 207 after this refused upgrade.
			this.assertEquals(((object) (207) ), ((object) (this.controller.lastOperation.errorCode) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithBuild", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3201) )}));
			// A refused upgrade must leave the level at 2. The failure must not change the
			// building's data.
			this.assertEquals(((object) (2) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithBuild", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3202) )}));
		}
		
		
		/// <summary>
		/// Runs the same level limit check as testMaxUpgradeWithBuild, but each upgrade goes in two
		/// steps: Build starts it and FinishBuildInstantly completes it. After levels 1 and 2,
		/// Build for level 3 must fail with error code 207 and leave level at 2. The limit is
		/// therefore enforced when an upgrade starts, not only on the instant path.
		/// </summary>
		public virtual void testMaxUpgradeWithFinish() {
			string id = default(string);
			global::zaltanix.buildings.BuildingStaticModel template = default(global::zaltanix.buildings.BuildingStaticModel);
			bool success = default(bool);
			string buildingType = default(string);
			global::zaltanix.buildings.BuildingDynamicModel data = default(global::zaltanix.buildings.BuildingDynamicModel);
			id = "TAVERN";
			template = this.controller.GetTemplate(id);
			this.assertFalse(template == default(global::zaltanix.buildings.BuildingStaticModel), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithFinish", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3216) )}));
			template.max_per_main_building_level[0] = 1;
			template.build_cost_1[0] = ((double) (0) );
			template.build_cost_2[0] = ((double) (0) );
			template.build_duration[0] = ((double) (60) );
			template.resource_produced[0] = "gold";
			template.resource_production[0] = ((double) (0) );
			template.resource_storage[0] = ((double) (60) );
			template.max_per_main_building_level[1] = 1;
			template.build_cost_1[1] = ((double) (0) );
			template.build_cost_2[1] = ((double) (0) );
			template.build_duration[1] = ((double) (60) );
			template.resource_produced[1] = "gold";
			template.resource_production[1] = ((double) (0) );
			template.resource_storage[1] = ((double) (60) );
			template.max_per_main_building_level[2] = 1;
			template.build_cost_1[2] = ((double) (0) );
			template.build_cost_2[2] = ((double) (0) );
			template.build_duration[2] = ((double) (60) );
			template.resource_produced[2] = "gold";
			template.resource_production[2] = ((double) (0) );
			template.resource_storage[2] = ((double) (60) );
			this.resources.Set("gems", 100);
			buildingType = "TEST_BUILDING";
			success = this.controller.Create(buildingType, id, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			data = this.controller.GetData(buildingType);
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithFinish", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3249) )}));
			this.assertEquals(((object) (-1) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithFinish", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3250) )}));
			success = this.controller.FinishBuildInstantly(buildingType, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithFinish", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3254) )}));
			this.assertEquals(((object) (0) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithFinish", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3255) )}));
			// Build only starts the upgrade. Level stays at 0 until the next FinishBuildInstantly,
			// which is why the assertion below still expects 0.
			success = this.controller.Build(buildingType, 1, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithFinish", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3259) )}));
			this.assertEquals(((object) (0) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithFinish", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3260) )}));
			// Completing with FinishBuildInstantly raises the level by one, from 0 to 1. The
			// paired call at 2 repeats this step for the next level.
			success = this.controller.FinishBuildInstantly(buildingType, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithFinish", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3264) )}));
			this.assertEquals(((object) (1) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithFinish", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3265) )}));
			success = this.controller.Build(buildingType, 2, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithFinish", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3269) )}));
			this.assertEquals(((object) (1) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithFinish", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3270) )}));
			success = this.controller.FinishBuildInstantly(buildingType, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithFinish", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3274) )}));
			this.assertEquals(((object) (2) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithFinish", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3275) )}));
			// The refusal happens when Build is called, so no upgrade in progress is left behind.
			// The level check that follows still reads 2.
			success = this.controller.Build(buildingType, 3, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			this.assertFalse(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithFinish", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3279) )}));
			this.assertEquals(((object) (207) ), ((object) (this.controller.lastOperation.errorCode) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithFinish", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3280) )}));
			this.assertEquals(((object) (2) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testMaxUpgradeWithFinish", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3281) )}));
		}
		
		
		/// <summary>
		/// Checks that Clear removes both templates and building data. Once Clear has run,
		/// GetTemplate("TAVERN") and GetData for the created key both return null. A template that
		/// existed at the start of the test must be gone as well.
		/// </summary>
		public virtual void testClear() {
			string id = default(string);
			global::zaltanix.buildings.BuildingStaticModel template = default(global::zaltanix.buildings.BuildingStaticModel);
			bool success = default(bool);
			string buildingType = default(string);
			global::zaltanix.buildings.BuildingDynamicModel data = default(global::zaltanix.buildings.BuildingDynamicModel);
			id = "TAVERN";
			template = this.controller.GetTemplate(id);
			this.assertFalse(template == default(global::zaltanix.buildings.BuildingStaticModel), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testClear", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3295) )}));
			template.max_per_main_building_level[0] = 1;
			template.build_cost_1[0] = ((double) (0) );
			template.build_cost_2[0] = ((double) (0) );
			template.build_duration[0] = ((double) (60) );
			template.resource_produced[0] = "gold";
			template.resource_production[0] = ((double) (0) );
			template.resource_storage[0] = ((double) (60) );
			this.resources.Set("gems", 100);
			buildingType = "TEST_BUILDING";
			success = this.controller.Create(buildingType, id, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			data = this.controller.GetData(buildingType);
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testClear", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3312) )}));
			this.assertEquals(((object) (-1) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testClear", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3313) )}));
			// Clear is called while the building is still at level -1 and under construction. The
			// test therefore also shows that Clear does not require finished buildings.
			this.controller.Clear();
			template = this.controller.GetTemplate(id);
			// After Clear, GetTemplate returns null instead of throwing. The null check at the
			// start of other tests relies on that behavior.
			this.assertEquals(template, default(global::zaltanix.buildings.BuildingStaticModel), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testClear", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3319) )}));
			data = this.controller.GetData(buildingType);
			// The key used with Create no longer resolves, so GetData returns null for it. Any
			// data reference held from before Clear should not be used to read controller state.
			this.assertEquals(data, default(global::zaltanix.buildings.BuildingDynamicModel), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testClear", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3323) )}));
		}
		
		
		/// <summary>
		/// Checks that RemoveResources takes an amount out of a building's store and is capped by
		/// what is stored. Level 0 produces 100 with storage 100 and is built normally with
		/// UpdateTime and FinishBuild. Clock 3660 must give exactly 100. Removing 40 leaves 60, and
		/// asking for 100 then removes only the remaining 60.
		/// </summary>
		public virtual void testRemoveResources() {
			string id = default(string);
			global::zaltanix.buildings.BuildingStaticModel template = default(global::zaltanix.buildings.BuildingStaticModel);
			bool success = default(bool);
			string buildingType = default(string);
			global::zaltanix.buildings.BuildingDynamicModel data = default(global::zaltanix.buildings.BuildingDynamicModel);
			id = "TAVERN";
			template = this.controller.GetTemplate(id);
			this.assertFalse(template == default(global::zaltanix.buildings.BuildingStaticModel), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testRemoveResources", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3337) )}));
			template.max_per_main_building_level[0] = 1;
			template.build_cost_1[0] = ((double) (0) );
			template.build_cost_2[0] = ((double) (0) );
			template.build_duration[0] = ((double) (60) );
			template.resource_produced[0] = "gold";
			template.resource_production[0] = ((double) (100) );
			template.resource_storage[0] = ((double) (100) );
			// The warehouse balance for "gold" is set to 0 here. This test checks storedResources
			// on the building, not the warehouse total.
			this.resources.Set("gold", 0);
			buildingType = "TEST_BUILDING";
			success = this.controller.Create(buildingType, id, default(global::System.Func<global::zaltanix.buildings.BuildingOperation, object>));
			data = this.controller.GetData(buildingType);
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testRemoveResources", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3354) )}));
			this.assertEquals(((object) (-1) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testRemoveResources", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3355) )}));
			this.controller.UpdateTime(((double) (60) ));
			success = this.controller.FinishBuild(buildingType);
			this.assertTrue(success, new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testRemoveResources", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3361) )}));
			this.assertEquals(((object) (0) ), ((object) (data.level) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testRemoveResources", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3362) )}));
			// Right after FinishBuild the building holds nothing: construction time counts for
			// nothing, as in testProduceWhileCreating.
			this.assertEquals(((object) (0) ), ((object) (data.storedResources) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testRemoveResources", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3363) )}));
			this.controller.UpdateTime(((double) (3660) ));
			// Moving the clock to 3660 must produce 100, which equals the storage limit of 100.
			// The stored total is then exactly at the cap.
			int produced = this.controller.ProduceResources(buildingType);
			this.assertEquals(((object) (100) ), ((object) (produced) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testRemoveResources", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3370) )}));
			this.assertEquals(((object) (100) ), ((object) (data.storedResources) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testRemoveResources", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3371) )}));
			// Asking for 40 out of 100 removes the full amount. The return value is the amount
			// actually removed, and storedResources drops to 60.
			int removed = this.controller.RemoveResources(buildingType, 40);
			this.assertEquals(((object) (40) ), ((object) (removed) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testRemoveResources", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3376) )}));
			this.assertEquals(((object) (60) ), ((object) (data.storedResources) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testRemoveResources", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3377) )}));
			// Asking for 100 when only 60 remain removes just 60 and leaves 0. The request is
			// clamped to the stored amount, does not fail, and does not make the total negative.
			removed = this.controller.RemoveResources(buildingType, 100);
			this.assertEquals(((object) (60) ), ((object) (removed) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testRemoveResources", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3382) )}));
			this.assertEquals(((object) (0) ), ((object) (data.storedResources) ), new global::haxe.lang.DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{"testRemoveResources", "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{((double) (3383) )}));
		}
		
		
		/// <summary>
		/// Assigns a field by name hash and is used for dynamic field writes on this test case.
		/// Each matching case casts value to the field's type and returns value. A value of the
		/// wrong type causes an InvalidCastException from the cast. Any other hash goes to the base
		/// TestCase.
		/// </summary>
		public override object __hx_setField(string field, int hash, object value, bool handleProperties) {
			// The unchecked block makes sure integer overflow checks do not apply inside the
			// switch. The hash cases are plain int constants.
			unchecked {
				switch (hash) {
					// This case assigns the resources warehouse that the tests change with Set,
					// for example for "gems" and "gold".
					case 967890917:
					{
						this.resources = ( (global::zaltanix.resources.ResourcesWarehouse) (value) );
						return value;
					}
					
					
					// This case assigns the BuildingsController that every test drives. Every test
					// method reads it, so it must be set before any of them runs.
					case 79599772:
					{
						this.controller = ( (global::zaltanix.buildings.BuildingsController) (value) );
						return value;
					}
					
					
					// Unmatched hashes go to the base class with the original field name and
					// handleProperties flag. The base's result is returned unchanged.
					default:
					{
						return base.__hx_setField(field, hash, value, handleProperties);
					}
					
				}
			}
		}
		
	}
}
