/*
 * Unit tests for the buildings controller, run through the haxe.unit TestCase base. Each test sets
 * up a TAVERN template with zero build costs and drives one building through creation, finishing,
 * upgrading, production or clearing. A test reads the template, writes per-level values into its
 * arrays, creates a building by id, and checks level and bIsBuilding after each step. UpdateTime
 * moves the controller clock between calls. The controller and resources fields are shared by all
 * tests and are read without null checks, so both must be assigned before any test runs;
 * __hx_setField is one path that assigns them.
 */
using haxe.lang;
using haxe.unit;
using zaltanix.buildings;
using zaltanix.resources;

namespace zaltanix.buildings.test
{
    public class UnitTests : TestCase
    {
        /// <summary>
        /// Every test calls into this controller and reads its lastOperation, so a null here makes
        /// each test throw rather than fail an assertion.
        /// </summary>
        public BuildingsController controller;
        /// <summary>
        /// Used only to put gems into the warehouse before instant finishes and instant builds.
        /// </summary>
        public ResourcesWarehouse resources;

        /// <summary>
        /// Builds the position object passed with each assertion, so a failure can be reported with
        /// the test method name, this class's name, the UnitTests.hx file and the given number.
        /// </summary>
        private static DynamicObject Pos(string methodName, double lineNumber)
        {
            return new DynamicObject(new int[]{302979532, 1547539107, 1648581351}, new object[]{methodName, "zaltanix.buildings.test.UnitTests", "UnitTests.hx"}, new int[]{1981972957}, new double[]{lineNumber});
        }

        /// <summary>
        /// Checks that a building yields nothing while it is under construction or right after it
        /// finishes, and that it yields only after time passes at level 0.
        /// </summary>
        public virtual void testProduceWhileCreating()
        {
            string key = null;
            BuildingStaticModel temple = null;
            bool result = false;
            string id = null;
            BuildingDynamicModel data = null;
            key = "TAVERN";
            temple = this.controller.GetTemplate(key);
            // Guards the template writes below; without a TAVERN template they would throw instead
            // of failing this assertion.
            base.assertFalse(temple == null, Pos("testProduceWhileCreating", 2972));
            // Sets the level-0 entries: one allowed per main-building level, both costs 0,
            // duration 60, producing gold at rate 60 with storage 60.
            temple.max_per_main_building_level[0] = 1;
            temple.build_cost_1[0] = 0;
            temple.build_cost_2[0] = 0;
            temple.build_duration[0] = 60;
            temple.resource_produced[0] = "gold";
            temple.resource_production[0] = 60;
            temple.resource_storage[0] = 60;
            id = "WOSEL_WOSEL";
            result = this.controller.Create(id, key, null);
            data = this.controller.GetData(id);
            base.assertTrue(result, Pos("testProduceWhileCreating", 2988));
            // Level -1 together with bIsBuilding 1 is how an unfinished first build shows up.
            base.assertEquals(-1, data.level, Pos("testProduceWhileCreating", 2989));
            base.assertEquals(1, data.bIsBuilding, Pos("testProduceWhileCreating", 2990));
            this.controller.UpdateTime(30);
            int production = this.controller.ProduceResources(id);
            // Time has moved to 30, but an unfinished building is expected to produce 0.
            base.assertEquals(0, production, Pos("testProduceWhileCreating", 2996));
            // Sets gems equal to the premium cost the controller reports for finishing this
            // building, so the instant finish below has exactly enough.
            this.resources.Set("gems", this.controller.CalculateFinishPremiumCost(id, 0));
            result = this.controller.FinishBuildInstantly(id, null);
            base.assertTrue(result, Pos("testProduceWhileCreating", 3002));
            // data was fetched before the finish and is not fetched again, so these checks expect
            // GetData to return the live record.
            base.assertEquals(0, data.level, Pos("testProduceWhileCreating", 3003));
            base.assertEquals(0, data.bIsBuilding, Pos("testProduceWhileCreating", 3004));
            production = this.controller.ProduceResources(id);
            // Right after finishing, no production time has passed at level 0, so both production
            // and storage stay at 0.
            base.assertEquals(0, production, Pos("testProduceWhileCreating", 3008));
            base.assertEquals(0, data.storedResources, Pos("testProduceWhileCreating", 3009));
            this.controller.UpdateTime(1830);
            production = this.controller.ProduceResources(id);
            // After UpdateTime(1830) the test expects 30 gold, which is below the storage limit of
            // 60, so the limit plays no part here.
            base.assertEquals(30, production, Pos("testProduceWhileCreating", 3015));
            base.assertEquals(30, data.storedResources, Pos("testProduceWhileCreating", 3016));
        }

        /// <summary>
        /// Checks that a record with inconsistent state, level -1 but bIsBuilding cleared, produces
        /// nothing even after a long time.
        /// </summary>
        public virtual void testProductionWithCorruptedBuilding()
        {
            string key = null;
            BuildingStaticModel temple = null;
            bool result = false;
            string id = null;
            BuildingDynamicModel data = null;
            key = "TAVERN";
            temple = this.controller.GetTemplate(key);
            base.assertFalse(temple == null, Pos("testProductionWithCorruptedBuilding", 3030));
            temple.max_per_main_building_level[0] = 1;
            temple.build_cost_1[0] = 0;
            temple.build_cost_2[0] = 0;
            temple.build_duration[0] = 60;
            temple.resource_produced[0] = "gold";
            temple.resource_production[0] = 60;
            temple.resource_storage[0] = 60;
            id = "WOSEL_WOSEL";
            result = this.controller.Create(id, key, null);
            data = this.controller.GetData(id);
            base.assertTrue(result, Pos("testProductionWithCorruptedBuilding", 3046));
            base.assertEquals(-1, data.level, Pos("testProductionWithCorruptedBuilding", 3047));
            base.assertEquals(1, data.bIsBuilding, Pos("testProductionWithCorruptedBuilding", 3048));
            // Clears the flag directly, so the record claims to be built while its level is still
            // -1, a level with no production entry.
            data.bIsBuilding = 0;
            this.controller.UpdateTime(3600);
            int production = this.controller.ProduceResources(id);
            // Production must be 0 even though UpdateTime(3600) has run and the template sets a
            // rate of 60.
            base.assertEquals(0, production, Pos("testProductionWithCorruptedBuilding", 3056));
        }

        /// <summary>
        /// Checks that gold storage capacity counts only finished levels: 0 during the first build,
        /// then 60, still 60 during the upgrade, and 120 once level 1 is done.
        /// </summary>
        public virtual void testCapacity()
        {
            string key = null;
            BuildingStaticModel temple = null;
            bool result = false;
            string id = null;
            BuildingDynamicModel data = null;
            key = "TAVERN";
            temple = this.controller.GetTemplate(key);
            base.assertFalse(temple == null, Pos("testCapacity", 3070));
            temple.max_per_main_building_level[0] = 1;
            temple.build_cost_1[0] = 0;
            temple.build_cost_2[0] = 0;
            temple.build_duration[0] = 60;
            temple.resource_produced[0] = "gold";
            // Production is 0 here so that only storage affects the result.
            temple.resource_production[0] = 0;
            temple.resource_storage[0] = 60;
            id = "WOSEL_WOSEL";
            result = this.controller.Create(id, key, null);
            data = this.controller.GetData(id);
            base.assertTrue(result, Pos("testCapacity", 3086));
            base.assertEquals(-1, data.level, Pos("testCapacity", 3087));
            base.assertEquals(1, data.bIsBuilding, Pos("testCapacity", 3088));
            int result1 = this.controller.CalculateMaxCapacity("gold");
            // The only gold building is still at level -1, so capacity is expected to be 0.
            base.assertEquals(0, result1, Pos("testCapacity", 3092));
            this.controller.UpdateTime(60);
            // UpdateTime(60) matches the level-0 build_duration of 60, and the normal FinishBuild
            // is expected to succeed at that point.
            result = this.controller.FinishBuild(id);
            base.assertTrue(result, Pos("testCapacity", 3097));
            base.assertEquals(0, data.level, Pos("testCapacity", 3098));
            base.assertEquals(0, data.bIsBuilding, Pos("testCapacity", 3099));
            result1 = this.controller.CalculateMaxCapacity("gold");
            base.assertEquals(60, result1, Pos("testCapacity", 3103));
            // Level-1 entries double the storage to 120 so the two capacities can be told apart.
            temple.max_per_main_building_level[1] = 1;
            temple.build_cost_1[1] = 0;
            temple.build_cost_2[1] = 0;
            temple.build_duration[1] = 60;
            temple.resource_produced[1] = "gold";
            temple.resource_production[1] = 0;
            temple.resource_storage[1] = 120;
            // Build starts the upgrade without applying it: level stays 0 and bIsBuilding becomes
            // 1.
            result = this.controller.Build(id, 1, null);
            base.assertTrue(result, Pos("testCapacity", 3115));
            base.assertEquals(0, data.level, Pos("testCapacity", 3116));
            base.assertEquals(1, data.bIsBuilding, Pos("testCapacity", 3117));
            result1 = this.controller.CalculateMaxCapacity("gold");
            // While the upgrade is running, capacity still comes from level 0, which is 60.
            base.assertEquals(60, result1, Pos("testCapacity", 3121));
            this.controller.UpdateTime(120);
            result = this.controller.FinishBuild(id);
            base.assertTrue(result, Pos("testCapacity", 3127));
            base.assertEquals(1, data.level, Pos("testCapacity", 3128));
            base.assertEquals(0, data.bIsBuilding, Pos("testCapacity", 3129));
            result1 = this.controller.CalculateMaxCapacity("gold");
            // After the level-1 finish, capacity is the level-1 storage of 120, not 60 + 120.
            base.assertEquals(120, result1, Pos("testCapacity", 3133));
        }

        /// <summary>
        /// Checks that instant upgrades stop at the highest configured level: levels 0 to 2
        /// succeed, and level 3 fails with no change.
        /// </summary>
        public virtual void testMaxUpgradeWithBuild()
        {
            string key = null;
            BuildingStaticModel temple = null;
            bool result = false;
            string id = null;
            BuildingDynamicModel data = null;
            key = "TAVERN";
            temple = this.controller.GetTemplate(key);
            base.assertFalse(temple == null, Pos("testMaxUpgradeWithBuild", 3147));
            temple.max_per_main_building_level[0] = 1;
            temple.build_cost_1[0] = 0;
            temple.build_cost_2[0] = 0;
            temple.build_duration[0] = 60;
            temple.resource_produced[0] = "gold";
            temple.resource_production[0] = 0;
            temple.resource_storage[0] = 60;
            // Only indexes 0 to 2 of the per-level arrays are filled, which makes level 2 the last
            // reachable level.
            temple.max_per_main_building_level[1] = 1;
            temple.build_cost_1[1] = 0;
            temple.build_cost_2[1] = 0;
            temple.build_duration[1] = 60;
            temple.resource_produced[1] = "gold";
            temple.resource_production[1] = 0;
            temple.resource_storage[1] = 60;
            temple.max_per_main_building_level[2] = 1;
            temple.build_cost_1[2] = 0;
            temple.build_cost_2[2] = 0;
            temple.build_duration[2] = 60;
            temple.resource_produced[2] = "gold";
            temple.resource_production[2] = 0;
            temple.resource_storage[2] = 60;
            // Puts 100 gems in the warehouse to pay for the instant finish and instant builds.
            this.resources.Set("gems", 100);
            id = "TEST_BUILDING";
            result = this.controller.Create(id, key, null);
            data = this.controller.GetData(id);
            base.assertTrue(result, Pos("testMaxUpgradeWithBuild", 3180));
            base.assertEquals(-1, data.level, Pos("testMaxUpgradeWithBuild", 3181));
            result = this.controller.FinishBuildInstantly(id, null);
            base.assertTrue(result, Pos("testMaxUpgradeWithBuild", 3185));
            base.assertEquals(0, data.level, Pos("testMaxUpgradeWithBuild", 3186));
            result = this.controller.BuildInstantly(id, 1, null);
            base.assertTrue(result, Pos("testMaxUpgradeWithBuild", 3190));
            base.assertEquals(1, data.level, Pos("testMaxUpgradeWithBuild", 3191));
            result = this.controller.BuildInstantly(id, 2, null);
            base.assertTrue(result, Pos("testMaxUpgradeWithBuild", 3195));
            base.assertEquals(2, data.level, Pos("testMaxUpgradeWithBuild", 3196));
            // Level 3 is asked for past the configured levels. It must return false, set errorCode
            // 207 on lastOperation, and leave the level at 2.
            result = this.controller.BuildInstantly(id, 3, null);
            base.assertFalse(result, Pos("testMaxUpgradeWithBuild", 3200));
            base.assertEquals(207, this.controller.lastOperation.errorCode, Pos("testMaxUpgradeWithBuild", 3201));
            base.assertEquals(2, data.level, Pos("testMaxUpgradeWithBuild", 3202));
        }

        /// <summary>
        /// The same ceiling check as testMaxUpgradeWithBuild, but each upgrade goes through Build
        /// followed by FinishBuildInstantly.
        /// </summary>
        public virtual void testMaxUpgradeWithFinish()
        {
            string key = null;
            BuildingStaticModel temple = null;
            bool result = false;
            string id = null;
            BuildingDynamicModel data = null;
            key = "TAVERN";
            temple = this.controller.GetTemplate(key);
            base.assertFalse(temple == null, Pos("testMaxUpgradeWithFinish", 3216));
            temple.max_per_main_building_level[0] = 1;
            temple.build_cost_1[0] = 0;
            temple.build_cost_2[0] = 0;
            temple.build_duration[0] = 60;
            temple.resource_produced[0] = "gold";
            temple.resource_production[0] = 0;
            temple.resource_storage[0] = 60;
            temple.max_per_main_building_level[1] = 1;
            temple.build_cost_1[1] = 0;
            temple.build_cost_2[1] = 0;
            temple.build_duration[1] = 60;
            temple.resource_produced[1] = "gold";
            temple.resource_production[1] = 0;
            temple.resource_storage[1] = 60;
            temple.max_per_main_building_level[2] = 1;
            temple.build_cost_1[2] = 0;
            temple.build_cost_2[2] = 0;
            temple.build_duration[2] = 60;
            temple.resource_produced[2] = "gold";
            temple.resource_production[2] = 0;
            temple.resource_storage[2] = 60;
            this.resources.Set("gems", 100);
            id = "TEST_BUILDING";
            result = this.controller.Create(id, key, null);
            data = this.controller.GetData(id);
            base.assertTrue(result, Pos("testMaxUpgradeWithFinish", 3249));
            base.assertEquals(-1, data.level, Pos("testMaxUpgradeWithFinish", 3250));
            result = this.controller.FinishBuildInstantly(id, null);
            base.assertTrue(result, Pos("testMaxUpgradeWithFinish", 3254));
            base.assertEquals(0, data.level, Pos("testMaxUpgradeWithFinish", 3255));
            result = this.controller.Build(id, 1, null);
            base.assertTrue(result, Pos("testMaxUpgradeWithFinish", 3259));
            // The level is not raised by Build; it changes only when the instant finish that
            // follows completes.
            base.assertEquals(0, data.level, Pos("testMaxUpgradeWithFinish", 3260));
            result = this.controller.FinishBuildInstantly(id, null);
            base.assertTrue(result, Pos("testMaxUpgradeWithFinish", 3264));
            base.assertEquals(1, data.level, Pos("testMaxUpgradeWithFinish", 3265));
            result = this.controller.Build(id, 2, null);
            base.assertTrue(result, Pos("testMaxUpgradeWithFinish", 3269));
            base.assertEquals(1, data.level, Pos("testMaxUpgradeWithFinish", 3270));
            result = this.controller.FinishBuildInstantly(id, null);
            base.assertTrue(result, Pos("testMaxUpgradeWithFinish", 3274));
            base.assertEquals(2, data.level, Pos("testMaxUpgradeWithFinish", 3275));
            // Build is refused at the level-3 step with the same errorCode 207 and level 2, so
            // this path enforces the ceiling too.
            result = this.controller.Build(id, 3, null);
            base.assertFalse(result, Pos("testMaxUpgradeWithFinish", 3279));
            base.assertEquals(207, this.controller.lastOperation.errorCode, Pos("testMaxUpgradeWithFinish", 3280));
            base.assertEquals(2, data.level, Pos("testMaxUpgradeWithFinish", 3281));
        }

        /// <summary>
        /// Checks that Clear removes both the templates and the per-building data, so later lookups
        /// return null.
        /// </summary>
        public virtual void testClear()
        {
            string key = null;
            BuildingStaticModel temple = null;
            bool result = false;
            string id = null;
            BuildingDynamicModel data = null;
            key = "TAVERN";
            temple = this.controller.GetTemplate(key);
            base.assertFalse(temple == null, Pos("testClear", 3295));
            temple.max_per_main_building_level[0] = 1;
            temple.build_cost_1[0] = 0;
            temple.build_cost_2[0] = 0;
            temple.build_duration[0] = 60;
            temple.resource_produced[0] = "gold";
            temple.resource_production[0] = 0;
            temple.resource_storage[0] = 60;
            this.resources.Set("gems", 100);
            id = "TEST_BUILDING";
            result = this.controller.Create(id, key, null);
            data = this.controller.GetData(id);
            base.assertTrue(result, Pos("testClear", 3312));
            base.assertEquals(-1, data.level, Pos("testClear", 3313));
            // Clear runs after a building exists, so the test covers removing live building data
            // as well as templates.
            this.controller.Clear();
            temple = this.controller.GetTemplate(key);
            // The old temple reference is overwritten by the new lookup, which must return null.
            base.assertEquals(temple, null, Pos("testClear", 3319));
            data = this.controller.GetData(id);
            base.assertEquals(data, null, Pos("testClear", 3323));
        }

        /// <summary>
        /// Sets a field by its precomputed name hash. Two hashes cast the value to the warehouse or
        /// controller type and store it, and any other hash is handed to the TestCase base.
        /// </summary>
        public override object __hx_setField(string field, int hash, object value, bool handleProperties)
        {
            switch (hash)
            {
                case 967890917:
                {
                    // The cast throws if the value is of another type, and nothing is stored.
                    this.resources = ((ResourcesWarehouse) (value) );
                    return value;
                }

                case 79599772:
                {
                    this.controller = ((BuildingsController) (value) );
                    return value;
                }

                default:
                {
                    // Unmatched hashes, including fields declared in TestCase, are resolved by the
                    // base implementation.
                    return base.__hx_setField(field, hash, value, handleProperties);
                }

            }
        }

    }
}
