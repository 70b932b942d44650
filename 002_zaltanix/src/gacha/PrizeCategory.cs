/*
 * One entry of a category pool, holding a type string and a json string read from a raw definition
 * object. Category builds these in bulk and compares their json when removing entries. The __hx_
 * overrides expose both fields to reflective reads and writes by field hash.
 */
using System;
namespace zaltanix.gacha
{
	public class PrizeCategory : global::haxe.lang.HxObject
	{
		public PrizeCategory(global::haxe.lang.EmptyObject empty)
		{
		}


		public PrizeCategory(object definition)
		{
			global::zaltanix.gacha.PrizeCategory.__hx_ctor_zaltanix_gacha_PrizeCategory(this, definition);
		}


		public static void __hx_ctor_zaltanix_gacha_PrizeCategory(global::zaltanix.gacha.PrizeCategory __hx_this, object definition)
		{
			__hx_this.type = global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(definition, "type", 1292432058, false));
			// json is optional in the definition. When it is absent, the field is set to an empty
			// string instead of being left null, so Category's string.Equals comparison always
			// gets a string.
			if (global::haxe.root.Reflect.hasField(definition, "json"))
			{

				__hx_this.json = global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(definition, "json", 1181237800, false));
			}
			else 
			{

				__hx_this.json = "";
			}

		}


		public string type;
		public string json;
		public override object __hx_setField(string field, int hash, object value, bool handleProperties)
		{
			switch (hash)
			{
				case 1181237800:
				{
					this.json = global::haxe.lang.Runtime.toString(value);
					return value;
				}

				case 1292432058:
				{
					this.type = global::haxe.lang.Runtime.toString(value);
					return value;
				}

				default:
				{
					return base.__hx_setField(field, hash, value, handleProperties);
				}

			}

		}


		public override object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
		{
			switch (hash)
			{
				case 1181237800:
				{
					return this.json;
				}

				case 1292432058:
				{
					return this.type;
				}

				default:
				{
					return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
				}

			}

		}


		/// <summary>
		/// Names this class's two fields before the base class adds its own.
		/// </summary>
		public override void __hx_getFields(global::haxe.root.Array baseArr)
		{
			baseArr.push("json");
			baseArr.push("type");
			base.__hx_getFields(baseArr);
		}


	}
}
