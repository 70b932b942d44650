/*
 * Defines a gacha chest prize and the result drawn from it. Both are built on haxe.lang runtime
 * objects, so their fields and methods can also be read, written and called by hashed name.
 * PrizeChest reads its settings from a dynamic definition and turns its force_qty text into a
 * random amount between a minimum and a maximum. PrizeResult combines one chest prize with a
 * random PrizeCategory from a Category, choosing the asset json and the amount. The __hx_
 * overrides route each known field or method to its member and pass any other hash to the base
 * class.
 */
using System;
using UnityEngine;
using zaltanix.gacha;
using Newtonsoft.Json;
using haxe.lang;
using haxe.root;

namespace zaltanix.gacha{
public class PrizeChest : global::haxe.lang.HxObject
{
	/// <summary>
	/// Leaves this class's fields at their defaults; only the definition constructor fills them.
	/// </summary>
	public PrizeChest(global::haxe.lang.EmptyObject empty)
	{
	}
	
	public static void __hx_ctor_zaltanix_gacha_PrizeChest(global::zaltanix.gacha.PrizeChest __hx_this, object definition)
	{
		// category, qty and force_qty are always read and converted; probability and highlight are
		// optional.
		__hx_this.category = global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(definition, "category", 762063614, false));
		__hx_this.qty = global::haxe.lang.Runtime.toInt(global::haxe.lang.Runtime.getField(definition, "qty", 5645366, false));
		__hx_this.force_qty = global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(definition, "force_qty", 1502407842, false));
		if (global::haxe.root.Reflect.hasField(definition, "probability"))
		{
			__hx_this.probability = global::haxe.lang.Runtime.toDouble(global::haxe.lang.Runtime.getField(definition, "probability", 198567605, false));
		}
		else
		{
			// A chest without probability gets 1.
			__hx_this.probability = 1;
		}
		
		// The key read here is spelled "hightlight"; when it is absent, highlight is false.
		if (global::haxe.root.Reflect.hasField(definition, "hightlight"))
		{
			__hx_this.highlight = global::haxe.lang.Runtime.toBool(global::haxe.lang.Runtime.getField(definition, "hightlight", 1638619332, false));
		}
		else
		{
			__hx_this.highlight = false;
		}
		
	}
	
	public PrizeChest(object definition)
	{
		global::zaltanix.gacha.PrizeChest.__hx_ctor_zaltanix_gacha_PrizeChest(this, definition);
	}
	
	
	public  string category;

	public  int qty;

	public  string force_qty;

	public  double probability;

	public  bool highlight;

	/// <summary>
	/// The amount is uniform over min..max inclusive. For force_qty "3-7", Std.random(5) gives 0 to
	/// 4, so the result is 3 to 7; for "5" it is always 5. qty is not used.
	/// </summary>
	public virtual   int GetFinalQuantity()
	{
		return global::haxe.root.Std.random(( this.GetMax() + 1 ) - this.GetMin()) + this.GetMin();
	}
	
	
	public virtual   int GetMin()
	{
		// Without a dash the whole text is one number, so GetMin and GetMax return the same value.
		if (( global::haxe.lang.StringExt.indexOf(this.force_qty, "-", null) == -1 ))
		{
			return global::haxe.lang.Runtime.toInt(global::haxe.root.Std.parseInt(this.force_qty));
		}
		
		// With a dash, the part before it is the minimum, e.g. "3" from "3-7".
		return global::haxe.lang.Runtime.toInt(global::haxe.root.Std.parseInt(global::haxe.lang.Runtime.toString(global::haxe.lang.StringExt.split(this.force_qty, "-").__get(0))));
	}
	
	
	public virtual   int GetMax()
	{
		if (( global::haxe.lang.StringExt.indexOf(this.force_qty, "-", null) == -1 ))
		{
			return global::haxe.lang.Runtime.toInt(global::haxe.root.Std.parseInt(this.force_qty));
		}
		
		// The part after the dash is the maximum.
		return global::haxe.lang.Runtime.toInt(global::haxe.root.Std.parseInt(global::haxe.lang.Runtime.toString(global::haxe.lang.StringExt.split(this.force_qty, "-").__get(1))));
	}

	
	
	
	public override   double __hx_setField_f(string field, int hash, double value, bool handleProperties)
	{
		// Numeric writes handle only probability and qty. qty keeps the integer part of the
		// double, e.g. 2.9 becomes 2.
		switch (hash)
		{
			case 198567605:
			{
				this.probability = value;
				return value;
			}
			
			
			case 5645366:
			{
				this.qty = ((int) (value) );
				return value;
			}
			
			
			default:
			{
				return base.__hx_setField_f(field, hash, value, handleProperties);
			}
			
		}
	}
	
	
	public override   object __hx_setField(string field, int hash, object value, bool handleProperties)
	{
		// Object writes cover all five fields and convert the value through the runtime; unknown
		// hashes go to the base class.
		switch (hash)
		{
			case 1828738612:
			{
				this.highlight = global::haxe.lang.Runtime.toBool(value);
				return value;
			}
			
			
			case 198567605:
			{
				this.probability = global::haxe.lang.Runtime.toDouble(value);
				return value;
			}
			
			
			case 1502407842:
			{
				this.force_qty = global::haxe.lang.Runtime.toString(value);
				return value;
			}
			
			
			case 5645366:
			{
				this.qty = global::haxe.lang.Runtime.toInt(value);
				return value;
			}
			
			
			case 762063614:
			{
				this.category = global::haxe.lang.Runtime.toString(value);
				return value;
			}
			
			
			default:
			{
				return base.__hx_setField(field, hash, value, handleProperties);
			}
			
		}
	}
	
	
	public override   object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
	{
		// Reading a method name returns a Closure bound to this chest, so dynamic code can call it
		// later.
		switch (hash)
		{
			case 1471592398:
			{
				return new global::haxe.lang.Closure(this, "GetMax", 1471592398);
			}
			
			
			case 1471594172:
			{
				return new global::haxe.lang.Closure(this, "GetMin", 1471594172);
			}
			
			
			case 99045067:
			{
				return new global::haxe.lang.Closure(this, "GetFinalQuantity", 99045067);
			}
			
			
			case 1828738612:
			{
				return this.highlight;
			}
			
			
			case 198567605:
			{
				return this.probability;
			}
			
			
			case 1502407842:
			{
				return this.force_qty;
			}
			
			
			case 5645366:
			{
				return this.qty;
			}
			
			
			case 762063614:
			{
				return this.category;
			}
			
			
			default:
			{
				return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
			}
			
		}
	}
	
	
	public override   double __hx_getField_f(string field, int hash, bool throwErrors, bool handleProperties)
	{
		// Numeric reads cover probability and qty, with qty widened to double.
		switch (hash)
		{
			case 198567605:
			{
				return this.probability;
			}
			
			
			case 5645366:
			{
				return ((double) (this.qty) );
			}
			
			
			default:
			{
				return base.__hx_getField_f(field, hash, throwErrors, handleProperties);
			}
			
		}
	}
	
	
	public override   object __hx_invokeField(string field, int hash, global::haxe.root.Array dynargs)
	{
		// Calls the three methods by hash. dynargs is not passed on because none of them takes
		// arguments.
		switch (hash)
		{
			case 1471592398:
			{
				return this.GetMax();
			}
			
			
			case 1471594172:
			{
				return this.GetMin();
			}
			
			
			case 99045067:
			{
				return this.GetFinalQuantity();
			}
			
			
			default:
			{
				return base.__hx_invokeField(field, hash, dynargs);
			}
			
		}
	}
	
	
	public override   void __hx_getFields(global::haxe.root.Array<object> baseArr)
	{
		// The field names are appended before the base class adds its own.
		baseArr.push("highlight");
		baseArr.push("probability");
		baseArr.push("force_qty");
		baseArr.push("qty");
		baseArr.push("category");
		{
			base.__hx_getFields(baseArr);
		}
		
	}
	
}
}

namespace zaltanix.gacha
{
public class PrizeResult : global::haxe.lang.HxObject
{
	public PrizeResult(global::haxe.lang.EmptyObject empty)
	{
	}
	
	public static void __hx_ctor_zaltanix_gacha_PrizeResult(global::zaltanix.gacha.PrizeResult __hx_this, global::zaltanix.gacha.PrizeChest chestPrize, global::zaltanix.gacha.Category category)
	{
		// Without a chest prize, only value is set to 0: type and json stay null, highlight false,
		// and min and max 0. category is not read.
		if (( chestPrize == null ))
		{
			__hx_this.value = 0;
		}
		else
		{
			global::zaltanix.gacha.PrizeCategory prize = category.GetRandomPrize();
			string json = default(string);
			__hx_this.type = prize.type;
			// Plain json is used as is. A leading % marks a comma list, e.g. "%a,b,c" becomes
			// "a,b,c" and Std.random(3) picks one of the three.
			if (( ! (prize.json.StartsWith("%")) ))
			{
				json = prize.json;
			}
			else
			{
				global::haxe.root.Array<object> jsons = global::haxe.lang.StringExt.split(global::haxe.lang.StringExt.substr(prize.json, 1, null), ",");
				json = global::haxe.lang.Runtime.toString(jsons.__get(global::haxe.root.Std.random(jsons.length)));
			}
			
			__hx_this.json = json;
			__hx_this.highlight = chestPrize.highlight;
			// value comes from its own random draw, so it lies within the min and max stored next.
			__hx_this.value = chestPrize.GetFinalQuantity();
			__hx_this.min = chestPrize.GetMin();
			__hx_this.max = chestPrize.GetMax();
		}
		
	}
	
	public PrizeResult(global::zaltanix.gacha.PrizeChest chestPrize, global::zaltanix.gacha.Category category)
	{
		global::zaltanix.gacha.PrizeResult.__hx_ctor_zaltanix_gacha_PrizeResult(this, chestPrize, category);
	}
	
	
	public  string type;

	public  int value;
	
	public  bool highlight;
	
	public  string json;

	public  int max;
	
	public  int min;
	

	
	
	public override   double __hx_setField_f(string field, int hash, double value, bool handleProperties)
	{
		// min, max and value are integers, so numeric writes keep only the integer part.
		switch (hash)
		{
			case 5443986:
			{
				this.min = ((int) (value) );
				return value;
			}
			
			
			case 5442212:
			{
				this.max = ((int) (value) );
				return value;
			}
			
			
			case 834174833:
			{
				this.value = ((int) (value) );
				return value;
			}
			
			
			default:
			{
				return base.__hx_setField_f(field, hash, value, handleProperties);
			}
			
		}
	}
	
	
	public override   object __hx_setField(string field, int hash, object value, bool handleProperties)
	{
		// Object writes cover all six fields; other hashes go to the base class.
		switch (hash)
		{
			case 5443986:
			{
				this.min = global::haxe.lang.Runtime.toInt(value);
				return value;
			}
			
			
			case 5442212:
			{
				this.max = global::haxe.lang.Runtime.toInt(value);
				return value;
			}
			
			
			case 1181237800:
			{
				this.json = global::haxe.lang.Runtime.toString(value);
				return value;
			}
			
			
			case 1828738612:
			{
				this.highlight = global::haxe.lang.Runtime.toBool(value);
				return value;
			}
			
			
			case 834174833:
			{
				this.value = global::haxe.lang.Runtime.toInt(value);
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
	
	
	public override   object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
	{
		// Returns each of the six fields by hash; PrizeResult exposes no methods as closures.
		switch (hash)
		{
			case 5443986:
			{
				return this.min;
			}
			
			
			case 5442212:
			{
				return this.max;
			}
			
			
			case 1181237800:
			{
				return this.json;
			}
			
			
			case 1828738612:
			{
				return this.highlight;
			}
			
			
			case 834174833:
			{
				return this.value;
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
	
	
	public override   double __hx_getField_f(string field, int hash, bool throwErrors, bool handleProperties)
	{
		// Numeric reads return min, max and value widened to double.
		switch (hash)
		{
			case 5443986:
			{
				return ((double) (this.min) );
			}
			
			
			case 5442212:
			{
				return ((double) (this.max) );
			}
			
			
			case 834174833:
			{
				return ((double) (this.value) );
			}
			
			
			default:
			{
				return base.__hx_getField_f(field, hash, throwErrors, handleProperties);
			}
			
		}
	}
	
	
	public override   void __hx_getFields(global::haxe.root.Array<object> baseArr)
	{
		// Appends the six field names before the base class adds its own.
		baseArr.push("min");
		baseArr.push("max");
		baseArr.push("json");
		baseArr.push("highlight");
		baseArr.push("value");
		baseArr.push("type");
		{
			base.__hx_getFields(baseArr);
		}
		
	}
	
}
}
