/*
 * Entry point for the building tests: main registers one UnitTests case with a haxe.unit
 * TestRunner and runs it, and instances hold no state.
 */
using haxe.lang;
using haxe.unit;
namespace zaltanix.buildings.test{
	public class DoTests : haxe.lang.HxObject {
		
		/// <summary>
		/// Unlike the parameterless constructor, this one skips the static initializer, which is
		/// empty anyway.
		/// </summary>
		public DoTests(global::haxe.lang.EmptyObject empty) {
		}
		
		
		public DoTests() {
			unchecked {
				global::zaltanix.buildings.test.DoTests.__hx_ctor_zaltanix_buildings_test_DoTests(this);
			}
		}
		
		
		public static void __hx_ctor_zaltanix_buildings_test_DoTests(global::zaltanix.buildings.test.DoTests __hx_this) {
		}
		
		
		public static void main() {
			global::haxe.unit.TestRunner runner = new global::haxe.unit.TestRunner();
			runner.add(new global::zaltanix.buildings.test.UnitTests());
			runner.run();
		}
		
	}
}
