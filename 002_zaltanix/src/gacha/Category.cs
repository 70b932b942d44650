/*
 * Holds one category's pool of prize entries and picks one of them uniformly at random. The
 * constructor wraps each raw definition element in a PrizeCategory. GetRandomPrize draws an index
 * over the current pool size, and RemoveJsonFromPrizes rebuilds the pool without entries whose
 * json matches. The __hx_ overrides let the Haxe runtime read, set and invoke the prizes field and
 * both methods by field hash, and anything else falls through to the base class.
 */
using System;
namespace zaltanix.gacha
{
	public class Category : global::haxe.lang.HxObject
	{
		/// <summary>
		/// The pool GetRandomPrize draws from. RemoveJsonFromPrizes replaces this array with a new
		/// one instead of editing it in place.
		/// </summary>
		public global::haxe.root.Array prizes;
		/// <summary>
		/// Runtime-only constructor that skips the body, so prizes stays unset until something
		/// assigns it.
		/// </summary>
		public Category(global::haxe.lang.EmptyObject empty)
		{
		}
		public Category(global::haxe.root.Array prizeArray)
		{
			global::zaltanix.gacha.Category.__hx_ctor_zaltanix_gacha_Category(this, prizeArray);
		}
		public static void __hx_ctor_zaltanix_gacha_Category(global::zaltanix.gacha.Category __hx_this, global::haxe.root.Array prizeArray)
		{
			// Builds a fresh array and appends one PrizeCategory per element, keeping the order of
			// prizeArray.
			__hx_this.prizes = new global::haxe.root.Array();
			{
				int _g = 0;
				while (( _g < prizeArray.length ))
				{

					object prize = prizeArray[_g];
					++_g;
					__hx_this.prizes.insert(__hx_this.prizes.length, new global::zaltanix.gacha.PrizeCategory(prize));
				}

			}

		}


		public virtual global::zaltanix.gacha.PrizeCategory GetRandomPrize()
		{
			// Std.random(n) yields an integer from 0 to n-1, so with three prizes rV is 0, 1 or 2,
			// each equally likely.
			int rV = global::haxe.root.Std.random(this.prizes.length);
			return ( (global::zaltanix.gacha.PrizeCategory) (this.prizes[rV]) );
		}


		public virtual void RemoveJsonFromPrizes(string json)
		{
			global::haxe.root.Array prizesa = new global::haxe.root.Array();
			// Pops from the end and inserts survivors at index 0, so survivors keep their original
			// order. For example, [a, b, c] with b's json pops c, drops b, then pops a, giving [a,
			// c].
			while (( this.prizes.length > 0 ))
			{

				global::zaltanix.gacha.PrizeCategory prize = ( (global::zaltanix.gacha.PrizeCategory) (this.prizes.pop()) );
				if ((! ( string.Equals(prize.json, json) )))
				{

					prizesa.insert(0, prize);
				}

			}

			this.prizes = prizesa;
		}


		public override object __hx_setField(string field, int hash, object value, bool handleProperties)
		{
			if (( hash == 829087137 )) 
			{
				this.prizes = ( (global::haxe.root.Array) (value) );
				return value;
			}
			else 
			{
				return base.__hx_setField(field, hash, value, handleProperties);
			}

		}


		public override object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
		{
			switch (hash)
			{
				case 1722316407:
				{
					return new global::haxe.lang.Closure(this, "RemoveJsonFromPrizes", 1722316407);
				}

				case 1695837369:
				{
					return new global::haxe.lang.Closure(this, "GetRandomPrize", 1695837369);
				}

				case 829087137:
				{
					return this.prizes;
				}

				default:
				{
					return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
				}

			}

		}


		public override object __hx_invokeField(string field, int hash, global::haxe.root.Array dynargs)
		{
			switch (hash)
			{
				case 1722316407:
				{
					this.RemoveJsonFromPrizes(global::haxe.lang.Runtime.toString(dynargs[0]));
					break;
				}

				case 1695837369:
				{
					return this.GetRandomPrize();
				}

				default:
				{
					return base.__hx_invokeField(field, hash, dynargs);
				}

			}

			// RemoveJsonFromPrizes returns nothing, so the dynamic call reports null.
			return null;
		}


		public override void __hx_getFields(global::haxe.root.Array baseArr)
		{
			baseArr.push("prizes");
			base.__hx_getFields(baseArr);
		}


	}
}
