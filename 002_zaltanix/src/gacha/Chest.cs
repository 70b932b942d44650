/*
 * Turns one raw chest definition, a dynamic object from parsed JSON, into typed fields: an id, a
 * draw weight, a forced total, a list of column numbers and a list of PrizeChest entries.
 * GachaController builds one Chest per element of a gacha's array, picks among them by weight and
 * walks their prizes in order. The definition key force_total_columns is stored in the
 * force_qty_columns field. The reflective accessors address that field by its own name and hash,
 * not by the definition key. The float accessors handle weight and force_total as numbers, and the
 * object accessors cover every field.
 */
using System;
namespace zaltanix.gacha
{
	public class Chest : global::haxe.lang.HxObject
	{
		public string id;
		/// <summary>
		/// Relative share of this chest in GetRandomChest's draw. With weights 1 and 3, this chest
		/// wins a quarter of the draws when its weight is 1.
		/// </summary>
		public int weight;
		/// <summary>
		/// When above zero, Launch rescales the drawn values in the listed columns so that they sum
		/// to this number.
		/// </summary>
		public int force_total;
		public global::haxe.root.Array prizes;
		/// <summary>
		/// Column numbers start at 1, matching Launch's categoryIterator, so column 2 means the
		/// second entry of prizes.
		/// </summary>
		public global::haxe.root.Array force_qty_columns;
		public Chest(global::haxe.lang.EmptyObject empty)
		{
		}


		public Chest(object def)
		{
			global::zaltanix.gacha.Chest.__hx_ctor_zaltanix_gacha_Chest(this, def);
		}


		public static void __hx_ctor_zaltanix_gacha_Chest(global::zaltanix.gacha.Chest __hx_this, object def)
		{
			// Both arrays are created before def is read, so a definition without
			// force_total_columns still leaves an empty column list.
			__hx_this.force_qty_columns = new global::haxe.root.Array();
			__hx_this.prizes = new global::haxe.root.Array();
			__hx_this.id = global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(def, "id", 23515, false));
			__hx_this.weight = global::haxe.lang.Runtime.toInt(global::haxe.lang.Runtime.getField(def, "weight", 27685240, false));
			__hx_this.force_total = global::haxe.lang.Runtime.toInt(global::haxe.lang.Runtime.getField(def, "force_total", 1056771888, false));
			// The key is optional. When it is absent, the empty array created above stays in
			// place.
			if (global::haxe.root.Reflect.hasField(def, "force_total_columns"))
			{

				__hx_this.force_qty_columns = ( (global::haxe.root.Array) (global::haxe.lang.Runtime.getField(def, "force_total_columns", 1668924814, false)) );
			}


			global::haxe.root.Array _prizes = ( (global::haxe.root.Array) (global::haxe.lang.Runtime.getField(def, "prizes", 829087137, false)) );
			{
				int _g = 0;
				while (( _g < _prizes.length ))
				{

					object prize = _prizes[_g];
					++_g;
					// Appends in definition order. Launch numbers columns by this position, so the
					// order carries meaning.
					__hx_this.prizes.insert(__hx_this.prizes.length, new global::zaltanix.gacha.PrizeChest(prize));
				}

			}

		}


		/// <summary>
		/// Numeric setter used by the runtime for the two int fields. The cast truncates toward
		/// zero, so 2.9 becomes 2.
		/// </summary>
		public override double __hx_setField_f(string field, int hash, double value, bool handleProperties)
		{
			switch (hash)
			{
				case 1056771888:
				{
					this.force_total = ((int) (value) );
					return value;
				}

				case 27685240:
				{
					this.weight = ((int) (value) );
					return value;
				}

				default:
				{
					return base.__hx_setField_f(field, hash, value, handleProperties);
				}

			}

		}


		public override object __hx_setField(string field, int hash, object value, bool handleProperties)
		{
			switch (hash)
			{
				case 2083480832:
				{
					this.force_qty_columns = ( (global::haxe.root.Array) (value) );
					return value;
				}

				case 829087137:
				{
					this.prizes = ( (global::haxe.root.Array) (value) );
					return value;
				}

				case 1056771888:
				{
					this.force_total = global::haxe.lang.Runtime.toInt(value);
					return value;
				}

				case 27685240:
				{
					this.weight = global::haxe.lang.Runtime.toInt(value);
					return value;
				}

				case 23515:
				{
					this.id = global::haxe.lang.Runtime.toString(value);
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
				case 2083480832:
				{
					return this.force_qty_columns;
				}

				case 829087137:
				{
					return this.prizes;
				}

				case 1056771888:
				{
					return this.force_total;
				}

				case 27685240:
				{
					return this.weight;
				}

				case 23515:
				{
					return this.id;
				}

				default:
				{
					return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
				}

			}

		}


		/// <summary>
		/// Returns the int fields widened to double for numeric reflective reads.
		/// </summary>
		public override double __hx_getField_f(string field, int hash, bool throwErrors, bool handleProperties)
		{
			switch (hash)
			{
				case 1056771888:
				{
					return ((double) (this.force_total) );
				}

				case 27685240:
				{
					return ((double) (this.weight) );
				}

				default:
				{
					return base.__hx_getField_f(field, hash, throwErrors, handleProperties);
				}

			}

		}


		public override void __hx_getFields(global::haxe.root.Array baseArr)
		{
			// Adds this class's field names first, then the base class appends its own.
			baseArr.push("force_qty_columns");
			baseArr.push("prizes");
			baseArr.push("force_total");
			baseArr.push("weight");
			baseArr.push("id");
			base.__hx_getFields(baseArr);
		}


	}
}
