/*
 * Lets the Haxe runtime look up and run the members of the UnitTests test case by name hash
 * instead of by direct calls. __hx_getField turns a test or setup hash into a Closure bound to
 * this instance, and returns the resources and controller values for their hashes.
 * __hx_invokeField runs the method whose hash it receives. Both switches list the same methods,
 * each with the same hash, and __hx_getFields reports only the two data members. Anything a switch
 * does not match goes to the TestCase base, so inherited members stay reachable.
 */
using haxe.unit;

namespace zaltanix.buildings.test
{
    public partial class UnitTests : TestCase
    {
        /// <summary>
        /// Reading a method by name yields a callable value, not a call. Each case builds a new
        /// Closure holding this object, the method name and its hash, so two reads of the same name
        /// give two distinct objects. Keep every name and hash pair here identical to the pair used
        /// for the same method in __hx_invokeField.
        /// </summary>
        public override object __hx_getField(string @field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
        {
            // Only the hash decides the case; the field string is passed on just when the base is
            // reached.
            switch (hash)
            {
                // A new test needs a case here and a case in __hx_invokeField with the same hash.
                // Without them, a lookup by its name falls through to the base class and the test
                // is not found this way.
                case 2081414863:
                    return new haxe.lang.Closure(this, "testRemoveResources", 2081414863);
                case 291352539:
                    return new haxe.lang.Closure(this, "testClear", 291352539);
                case 1164643555:
                    return new haxe.lang.Closure(this, "testMaxUpgradeWithFinish", 1164643555);
                case 1368772766:
                    return new haxe.lang.Closure(this, "testMaxUpgradeWithBuild", 1368772766);
                case 918693804:
                    return new haxe.lang.Closure(this, "testCapacity", 918693804);
                case 1223201839:
                    return new haxe.lang.Closure(this, "testProductionWithCorruptedBuilding", 1223201839);
                case 1220318780:
                    return new haxe.lang.Closure(this, "testProduceWhileCreating", 1220318780);
                case 693223018:
                    return new haxe.lang.Closure(this, "testSimpleBuild", 693223018);
                case 1213467814:
                    return new haxe.lang.Closure(this, "testBuildWithMixedTime", 1213467814);
                case 829394992:
                    return new haxe.lang.Closure(this, "testBuildWithNoTime", 829394992);
                case 845951365:
                    return new haxe.lang.Closure(this, "testCreationWithNoTime", 845951365);
                case 118088797:
                    return new haxe.lang.Closure(this, "testFreeFinishInstantly", 118088797);
                case 1863414099:
                    return new haxe.lang.Closure(this, "testBuildInstantlyWhileBuilding", 1863414099);
                case 414928650:
                    return new haxe.lang.Closure(this, "testCreateInstantlyWhileCreating", 414928650);
                case 2071760222:
                    return new haxe.lang.Closure(this, "testFreeBuildInstantly", 2071760222);
                case 1341963312:
                    return new haxe.lang.Closure(this, "testFreeBuild", 1341963312);
                case 1584275604:
                    return new haxe.lang.Closure(this, "testFreeCreateInstantly", 1584275604);
                case 1453483962:
                    return new haxe.lang.Closure(this, "testFreeCreate", 1453483962);
                case 1974891540:
                    return new haxe.lang.Closure(this, "testWorkerRequiredForFinishInstant", 1974891540);
                case 788470477:
                    return new haxe.lang.Closure(this, "testWorkerRequiredForBuildInstant", 788470477);
                case 1691867764:
                    return new haxe.lang.Closure(this, "testWorkerRequiredForBuild", 1691867764);
                case 59248542:
                    return new haxe.lang.Closure(this, "testWorkerNotRequiredForCreateInstant", 59248542);
                case 291792011:
                    return new haxe.lang.Closure(this, "testWorkerRequiredForCreateInstant", 291792011);
                case 852844020:
                    return new haxe.lang.Closure(this, "testWorkerRequiredForCreateFail", 852844020);
                case 25281782:
                    return new haxe.lang.Closure(this, "testWorkerRequiredForCreate", 25281782);
                case 868165881:
                    return new haxe.lang.Closure(this, "testXpReward", 868165881);
                case 39792272:
                    return new haxe.lang.Closure(this, "testCancelUpgrade", 39792272);
                case 1991088107:
                    return new haxe.lang.Closure(this, "testMixedUpgradeWithNoResources", 1991088107);
                case 1841519582:
                    return new haxe.lang.Closure(this, "testInstantlyUpgradeWithNoResources", 1841519582);
                case 2094148399:
                    return new haxe.lang.Closure(this, "testInstantlyUpgradeWithRegularResources", 2094148399);
                case 1555889861:
                    return new haxe.lang.Closure(this, "testInstantlyUpgradeWithOnlyPremium", 1555889861);
                case 867160067:
                    return new haxe.lang.Closure(this, "testInstantlyCreationWithNoResources", 867160067);
                case 1886753002:
                    return new haxe.lang.Closure(this, "testInstantlyCreationWithRegularResources", 1886753002);
                case 600889552:
                    return new haxe.lang.Closure(this, "testInstantlyCreationOnlyPremium", 600889552);
                case 2087001600:
                    return new haxe.lang.Closure(this, "testCancelBuilding", 2087001600);
                case 440937027:
                    return new haxe.lang.Closure(this, "testInstantBuilding", 440937027);
                case 812487379:
                    return new haxe.lang.Closure(this, "testProductionPrecision", 812487379);
                case 208829913:
                    return new haxe.lang.Closure(this, "testCombinedProductionWhenFull", 208829913);
                case 1780260430:
                    return new haxe.lang.Closure(this, "testCombinedProductionFail", 1780260430);
                case 93802576:
                    return new haxe.lang.Closure(this, "testCombinedProduction", 93802576);
                case 1353952491:
                    return new haxe.lang.Closure(this, "testProduction", 1353952491);
                case 1987323563:
                    return new haxe.lang.Closure(this, "testTotalProduction", 1987323563);
                case 1431331523:
                    return new haxe.lang.Closure(this, "testRegularProduction", 1431331523);
                case 961477161:
                    return new haxe.lang.Closure(this, "testBoostedProduction", 961477161);
                case 536519274:
                    return new haxe.lang.Closure(this, "testUpgrade", 536519274);
                case 359419265:
                    return new haxe.lang.Closure(this, "testCheckUnfinished", 359419265);
                case 1432825000:
                    return new haxe.lang.Closure(this, "testCheckFinished", 1432825000);
                case 520007313:
                    return new haxe.lang.Closure(this, "testCreation", 520007313);
                case 602772958:
                    return new haxe.lang.Closure(this, "testUpgradeBuildingStillBuilding", 602772958);
                case 1943780094:
                    return new haxe.lang.Closure(this, "testUpgradeBuilding", 1943780094);
                case 489552605:
                    return new haxe.lang.Closure(this, "testCreateVarious", 489552605);
                case 1167896910:
                    return new haxe.lang.Closure(this, "testBuildingUpgradeLevel", 1167896910);
                case 1425793237:
                    return new haxe.lang.Closure(this, "testCreateBuildingWithTime", 1425793237);
                case 1914037174:
                    return new haxe.lang.Closure(this, "testCreateBuildingWithNoTime", 1914037174);
                case 334300826:
                    return new haxe.lang.Closure(this, "testCreateBuildingUsedId", 334300826);
                case 1953742032:
                    return new haxe.lang.Closure(this, "testCreateBuildingInvalidId", 1953742032);
                // setup is exposed as a closure like the tests, but __hx_invokeField sends it down
                // a different path.
                case 2049945213:
                    return new haxe.lang.Closure(this, "setup", 2049945213);
                // The last two cases return the fields' current values, not closures, so an
                // assignment made after one read is seen by the next read.
                case 967890917:
                    return this.resources;
                case 79599772:
                    return controller;
            }
            // Unmatched hashes, including those of members inherited from TestCase, are resolved
            // by the base with every flag passed through unchanged.
            return base.__hx_getField(@field, hash, throwErrors, isCheck, handleProperties);
        }

        /// <summary>
        /// Runs a method chosen by hash, with its arguments in dynargs. The test methods take none,
        /// so their cases ignore dynargs, call the method directly and end in a break rather than a
        /// return.
        /// </summary>
        public override object __hx_invokeField(string @field, int hash, haxe.root.Array dynargs)
        {
            switch (hash)
            {
                // Only setup goes to the runtime's generic slowCallField, with the field name and
                // dynargs, and its result is returned as is. Every test case instead breaks and
                // yields null.
                case 2049945213:
                    return haxe.lang.Runtime.slowCallField(this, @field, dynargs);
                // From here on, each case calls one test in the same order as the closures in
                // __hx_getField. An exception thrown by a test leaves this method and reaches the
                // caller directly.
                case 2081414863:
                    testRemoveResources();
                    break;
                case 291352539:
                    testClear();
                    break;
                case 1164643555:
                    testMaxUpgradeWithFinish();
                    break;
                case 1368772766:
                    testMaxUpgradeWithBuild();
                    break;
                case 918693804:
                    testCapacity();
                    break;
                case 1223201839:
                    testProductionWithCorruptedBuilding();
                    break;
                case 1220318780:
                    testProduceWhileCreating();
                    break;
                case 693223018:
                    testSimpleBuild();
                    break;
                case 1213467814:
                    testBuildWithMixedTime();
                    break;
                case 829394992:
                    testBuildWithNoTime();
                    break;
                case 845951365:
                    testCreationWithNoTime();
                    break;
                case 118088797:
                    testFreeFinishInstantly();
                    break;
                case 1863414099:
                    testBuildInstantlyWhileBuilding();
                    break;
                case 414928650:
                    testCreateInstantlyWhileCreating();
                    break;
                case 2071760222:
                    testFreeBuildInstantly();
                    break;
                case 1341963312:
                    testFreeBuild();
                    break;
                case 1584275604:
                    testFreeCreateInstantly();
                    break;
                case 1453483962:
                    testFreeCreate();
                    break;
                case 1974891540:
                    testWorkerRequiredForFinishInstant();
                    break;
                case 788470477:
                    testWorkerRequiredForBuildInstant();
                    break;
                case 1691867764:
                    testWorkerRequiredForBuild();
                    break;
                case 59248542:
                    testWorkerNotRequiredForCreateInstant();
                    break;
                case 291792011:
                    testWorkerRequiredForCreateInstant();
                    break;
                case 852844020:
                    testWorkerRequiredForCreateFail();
                    break;
                case 25281782:
                    testWorkerRequiredForCreate();
                    break;
                case 868165881:
                    testXpReward();
                    break;
                case 39792272:
                    testCancelUpgrade();
                    break;
                case 1991088107:
                    testMixedUpgradeWithNoResources();
                    break;
                case 1841519582:
                    testInstantlyUpgradeWithNoResources();
                    break;
                case 2094148399:
                    testInstantlyUpgradeWithRegularResources();
                    break;
                case 1555889861:
                    testInstantlyUpgradeWithOnlyPremium();
                    break;
                case 867160067:
                    testInstantlyCreationWithNoResources();
                    break;
                case 1886753002:
                    testInstantlyCreationWithRegularResources();
                    break;
                case 600889552:
                    testInstantlyCreationOnlyPremium();
                    break;
                case 2087001600:
                    testCancelBuilding();
                    break;
                case 440937027:
                    testInstantBuilding();
                    break;
                case 812487379:
                    testProductionPrecision();
                    break;
                case 208829913:
                    testCombinedProductionWhenFull();
                    break;
                case 1780260430:
                    testCombinedProductionFail();
                    break;
                case 93802576:
                    testCombinedProduction();
                    break;
                case 1353952491:
                    testProduction();
                    break;
                case 1987323563:
                    testTotalProduction();
                    break;
                case 1431331523:
                    testRegularProduction();
                    break;
                case 961477161:
                    testBoostedProduction();
                    break;
                case 536519274:
                    testUpgrade();
                    break;
                case 359419265:
                    testCheckUnfinished();
                    break;
                case 1432825000:
                    testCheckFinished();
                    break;
                case 520007313:
                    testCreation();
                    break;
                case 602772958:
                    testUpgradeBuildingStillBuilding();
                    break;
                case 1943780094:
                    testUpgradeBuilding();
                    break;
                case 489552605:
                    testCreateVarious();
                    break;
                case 1167896910:
                    testBuildingUpgradeLevel();
                    break;
                case 1425793237:
                    testCreateBuildingWithTime();
                    break;
                case 1914037174:
                    testCreateBuildingWithNoTime();
                    break;
                case 334300826:
                    testCreateBuildingUsedId();
                    break;
                case 1953742032:
                    testCreateBuildingInvalidId();
                    break;
                // A hash that matches none of the listed methods, such as that of a TestCase
                // method, goes to the base, and its result is returned.
                default:
                    return base.__hx_invokeField(@field, hash, dynargs);
            }
            // Reached only after a test case breaks. The tests are void, so a reflective call to
            // any of them returns null.
            return null;
        }

        /// <summary>
        /// Only resources and controller are pushed, not the test methods, so a caller listing
        /// fields sees these two and then whatever the base adds.
        /// </summary>
        public override void __hx_getFields(haxe.root.Array baseArr)
        {
            baseArr.push("resources");
            baseArr.push("controller");
            base.__hx_getFields(baseArr);
        }
    }
}
