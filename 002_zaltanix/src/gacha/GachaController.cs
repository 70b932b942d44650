/*
 * Loads a gacha definition from JSON and runs draws against it. SetDefinition must be called
 * first: it fills categories with Category pools and gachas with arrays of Chest, built from the
 * "categories" and "gachas" objects of the definition. Launch picks a chest by weight through
 * GetRandomChest. It then makes repeated probability draws for each chest prize, collects
 * PrizeResult objects, and can rebalance values toward the chest's force_total before printing the
 * results as a JSON array. RemoveJsonFromCategoriesPrizes filters every category pool. The maps
 * are shared state that later Launch calls read.
 */
using System;
using haxe.ds;
using haxe.format;
namespace zaltanix.gacha
{
	public class GachaController : global::haxe.lang.HxObject
	{
		public GachaController(global::haxe.lang.EmptyObject empty)
		{
		}


		public GachaController()
		{
			global::zaltanix.gacha.GachaController.__hx_ctor_zaltanix_gacha_GachaController(this);
		}


		public static void __hx_ctor_zaltanix_gacha_GachaController(global::zaltanix.gacha.GachaController __hx_this)
		{
			// Both maps are created empty, so Launch on a controller without a definition finds no
			// gacha and returns null.
			__hx_this.gachas = new global::haxe.ds.StringMap<object>();
			__hx_this.categories = new global::haxe.ds.StringMap<object>();
		}


		/// <summary>
		/// Parsed JSON tree kept as a whole. Only its categories and gachas members are read here.
		/// </summary>
		public object definition;
		public global::haxe.ds.StringMap<object> categories;
		public global::haxe.ds.StringMap<object> gachas;
		/// <summary>
		/// A second call adds to the existing maps and overwrites entries whose names repeat, but
		/// keeps names that are absent from the new JSON.
		/// </summary>
		public virtual void SetDefinition(string json)
		{
			this.definition = new global::haxe.format.JsonParser(json).parseRec();
			{
				int _g1 = 0;
				// Each key under "categories" names one pool, and its value is the array of raw
				// prizes passed to Category.
				global::haxe.root.Array _g = global::haxe.root.Reflect.fields(global::haxe.lang.Runtime.getField(this.definition, "categories", 16751324, true));
				while (( _g1 < _g.length ))
				{

					string name = global::haxe.lang.Runtime.toString(_g[_g1]);
					++_g1;
					global::haxe.root.Array prizes = ( (global::haxe.root.Array) (global::haxe.root.Reflect.field(global::haxe.lang.Runtime.getField(this.definition, "categories", 16751324, true), name)) );
					((global::haxe.ds.StringMap<object>) (this.categories) ).@set(name, ( (object) (new global::zaltanix.gacha.Category(prizes)) ));
				}

			}

			{
				int _g = 0;
				// Each key under "gachas" names one gacha, and its value is an array of chest
				// definitions.
				global::haxe.root.Array _g2 = global::haxe.root.Reflect.fields(global::haxe.lang.Runtime.getField(this.definition, "gachas", 1247792625, true));
				while (( _g < _g2.length ))
				{

					string name = global::haxe.lang.Runtime.toString(_g2[_g]);
					++_g;
					((global::haxe.ds.StringMap<object>) (this.gachas) ).@set(name, ( (object) (new global::haxe.root.Array()) ));
					// The empty array stored just above is filled with one Chest per definition,
					// in array order.
					global::haxe.root.Array chests = ( (global::haxe.root.Array) (global::haxe.root.Reflect.field(global::haxe.lang.Runtime.getField(this.definition, "gachas", 1247792625, true), name)) );
					{
						int _g3 = 0;
						while (( _g3 < chests.length ))
						{

							object def = chests[_g3];
							++_g3;
							((global::haxe.root.Array) (((global::haxe.ds.StringMap<object>) (this.gachas) ).@get(name)) ).insert(((global::haxe.root.Array) (((global::haxe.ds.StringMap<object>) (this.gachas) ).@get(name)) ).length, new global::zaltanix.gacha.Chest(def));
						}

					}

				}

			}

		}


		/// <summary>
		/// Weighted pick: the sum of weights defines a range, and the chest whose cumulative weight
		/// first passes the roll wins.
		/// </summary>
		public virtual global::zaltanix.gacha.Chest GetRandomChest(string gachaName)
		{
			// For weights 10, 30 and 60 the total is 100.
			int totalWeight = 0;
			{
				int _g = 0;
				global::haxe.root.Array _g1 = ( (global::haxe.root.Array) (((global::haxe.ds.StringMap<object>) (this.gachas) ).@get(gachaName)) );
				while (( _g < _g1.length ))
				{

					global::zaltanix.gacha.Chest chest = ( (global::zaltanix.gacha.Chest) (_g1[_g]) );
					++_g;
					totalWeight += chest.weight;
				}

			}

			// rW falls in 0..99 for that example. A roll of 25 passes 10, then reaches 40 at the
			// second chest, which is returned.
			int rW = global::haxe.root.Std.random(totalWeight);
			int rolledWeight = 0;
			{
				int _g = 0;
				global::haxe.root.Array _g1 = ( (global::haxe.root.Array) (((global::haxe.ds.StringMap<object>) (this.gachas) ).@get(gachaName)) );
				while (( _g < _g1.length ))
				{

					global::zaltanix.gacha.Chest chest = ( (global::zaltanix.gacha.Chest) (_g1[_g]) );
					++_g;
					rolledWeight += chest.weight;
					// Strict greater-than gives each chest exactly its weight's count of roll
					// values: 0..9 for the first chest, 10..39 for the second, and so on.
					if (( rolledWeight > rW ))
					{

						return chest;
					}

				}

			}

			// Reached only when no cumulative sum exceeds the roll, for instance when every weight
			// is zero.
			return null;
		}


		/// <summary>
		/// Returns null for an unknown gacha name, "[]" when no chest is picked, and otherwise the
		/// printed array of PrizeResult objects.
		/// </summary>
		public virtual string Launch(string gachaName)
		{
			global::haxe.root.Array result = new global::haxe.root.Array();
			@IntMap<object> prizeCategory = new global::haxe.ds.IntMap<object>();
			if (((global::haxe.ds.StringMap<object>) (this.gachas) ).exists(gachaName))
			{

				global::zaltanix.gacha.Chest chest = this.GetRandomChest(gachaName);
				if (( chest == null )) return global::haxe.format.JsonPrinter.print(result, null, null);
				// Placeholder so that prize is assigned before the draw loops run.
				global::zaltanix.gacha.PrizeResult prize = new global::zaltanix.gacha.PrizeResult(null, null);
				int total = 0;
				int categoryIterator = 0;
				total = 0;
				// Column numbers start at 1 to match the numbers listed in force_total_columns.
				categoryIterator = 1;
				{
					int _g = 0;
					global::haxe.root.Array _g1 = chest.prizes;
					while (( _g < _g1.length ))
					{

						global::zaltanix.gacha.PrizeChest prizeChest = ( (global::zaltanix.gacha.PrizeChest) (_g1[_g]) );
						++_g;
						bool condition = false;
						int qty = prizeChest.qty;
						// Each chest prize gets its own list in prizeCategory, keyed by its column
						// number, even if none of its draws succeeds.
						int iterations = 0;
						((global::haxe.ds.IntMap<object>) (prizeCategory) ).@set(categoryIterator, ( (object) (new global::haxe.root.Array()) ));
						// Each pass first checks the remaining qty, then draws against the
						// probability at 1/10000 resolution, for example 0.25 succeeds when the
						// draw is below 2500. This repeats until a draw fails or qty runs out. The
						// count runs down on a local copy, so every Launch starts from the
						// definition's qty.
						while (( ( qty > 0 ) && ( global::haxe.root.Std.random(10000) < ( prizeChest.probability * 10000 ) ) ))
						{

							condition = false;
							iterations = 15;
							// Up to 15 attempts build a PrizeResult from the chest prize and its
							// category. An attempt is kept in the column list only when no entry
							// already in result shares both its type and its json.
							while (( ( ! ( condition ) ) && ( iterations > 0 ) ))
							{

								prize = new global::zaltanix.gacha.PrizeResult(prizeChest, ( (global::zaltanix.gacha.Category) (((global::haxe.ds.StringMap<object>) (this.categories) ).@get(prizeChest.category)) ));
								condition = true;
								{
									int _g3 = 0;
									global::haxe.root.Array _g2 = result;
									while (( _g3 < _g2.length ))
									{

										global::zaltanix.gacha.PrizeResult p = ( (global::zaltanix.gacha.PrizeResult) (_g2[_g3]) );
										++_g3;
										if (( string.Equals(p.type, prize.type) && string.Equals(p.json, prize.json) ))
										{

											condition = false;
										}

									}

								}

								if (condition)
								{

									((global::haxe.root.Array) (((global::haxe.ds.IntMap<object>) (prizeCategory) ).@get(categoryIterator)) ).insert(0, prize);
								}

								--iterations;
							}

							// This running total is reset before force_total is applied, so only
							// the column sums below feed the rebalancing.
							total += prize.value;
							result.insert(result.length, prize);
							qty = ( qty - 1 );
						}

						// Advances once per chest prize, so column n always refers to the nth
						// entry of chest.prizes.
						++categoryIterator;
					}

				}

				if (( chest.force_total > 0 ))
				{

					// Sums only the values recorded in the listed columns. Other columns keep
					// their values.
					total = 0;
					{
						int _g = 0;
						global::haxe.root.Array _g1 = chest.force_qty_columns;
						while (( _g < _g1.length ))
						{

							int column = global::haxe.lang.Runtime.toInt(_g1[_g]);
							++_g;
							{
								int _g2 = 0;
								global::haxe.root.Array _g3 = ( (global::haxe.root.Array) (((global::haxe.ds.IntMap<object>) (prizeCategory) ).@get(column)) );
								while (( _g2 < _g3.length ))
								{

									global::zaltanix.gacha.PrizeResult prizeCategory_column = ( (global::zaltanix.gacha.PrizeResult) (_g3[_g2]) );
									++_g2;
									total += prizeCategory_column.value;
								}

							}

						}

					}

					if (( total != chest.force_total ))
					{

						// Positive leftover raises values up to each prize's max, and negative
						// leftover lowers them down to each min. Example: force_total 100 and sum
						// 80 give leftover 20. A prize at 30 with max 40 becomes 40, leaving 10.
						// The next prize at 50 with max 100 becomes 60, and leftover reaches 0.
						int leftover = chest.force_total - total;
						{
							int _g = 0;
							global::haxe.root.Array _g1 = chest.force_qty_columns;
							while (( _g < _g1.length ))
							{

								int column = global::haxe.lang.Runtime.toInt(_g1[_g]);
								++_g;
								{
									int _g2 = 0;
									global::haxe.root.Array _g3 = ( (global::haxe.root.Array) (((global::haxe.ds.IntMap<object>) (prizeCategory) ).@get(column)) );
									while (( _g2 < _g3.length ))
									{

										global::zaltanix.gacha.PrizeResult prizeCategory_column = ( (global::zaltanix.gacha.PrizeResult) (_g3[_g2]) );
										++_g2;
										int tmp = 0;
										int tmp1 = 0;
										tmp = prizeCategory_column.value;
										if (( leftover < 0 )) 
										{

											// Example: leftover -30 and value 30 with min 10 give
											// tmp 0, clamped to 10. The value drops by 20, and
											// leftover becomes -10.
											tmp += leftover;
											if (( tmp < prizeCategory_column.min )) 
											{

												tmp = prizeCategory_column.min;
											}

											tmp1 = prizeCategory_column.value - tmp;
											leftover += tmp1;
										}
										else 
										{

											tmp += leftover;
											if (( tmp > prizeCategory_column.max )) 
											{

												tmp = prizeCategory_column.max;
											}

											tmp1 = tmp - prizeCategory_column.value;
											leftover -= tmp1;
										}

										prizeCategory_column.value = tmp;
										// Stops as soon as the difference is used up. Otherwise
										// the adjustment moves on to the next prize and then the
										// next column.
										if (( leftover == 0 ))
										{

											break;
										}

									}

								}

								if (( leftover == 0 ))
								{

									break;
								}

							}

						}

					}

				}

				return global::haxe.format.JsonPrinter.print(result, null, null);
			}
			else 
			{
				// An unknown gacha name gives null, which callers can tell apart from an empty
				// "[]" result.
				return null;
			}

		}


		public virtual void RemoveJsonFromCategoriesPrizes(string json)
		{
			// Walks every category pool and removes matching entries from each one.
			global::haxe.ds._StringMap.StringMapValueIterator<object> iterator = new global::haxe.ds._StringMap.StringMapValueIterator<object>(( (global::haxe.ds.StringMap<object>) (this.categories) ));
			while (iterator.hasNext())
			{

				global::zaltanix.gacha.Category category = ( (global::zaltanix.gacha.Category) (iterator.next()) );
				category.RemoveJsonFromPrizes(json);
			}

		}


		public override object __hx_setField(string field, int hash, object value, bool handleProperties)
		{
			switch (hash)
			{
				case 1247792625:
				{
					this.gachas = ( (global::haxe.ds.StringMap<object>) (value) );
					return value;
				}

				case 16751324:
				{
					this.categories = ( (global::haxe.ds.StringMap<object>) (value) );
					return value;
				}

				case 1812845971:
				{
					this.definition = value;
					return value;
				}

				default:
				{
					return base.__hx_setField(field, hash, value, handleProperties);
				}

			}

		}


		public override double __hx_setField_f(string field, int hash, double value, bool handleProperties)
		{
			if (( hash == 1812845971 )) 
			{
				// Numeric reflective writes store the double itself as the definition.
				this.definition = value;
				return value;
			}
			else 
			{
				return base.__hx_setField_f(field, hash, value, handleProperties);
			}

		}


		public override object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
		{
			switch (hash)
			{
				case 590985715:
				{
					return new global::haxe.lang.Closure(this, "RemoveJsonFromCategoriesPrizes", 590985715);
				}

				case 178746963:
				{
					return new global::haxe.lang.Closure(this, "Launch", 178746963);
				}

				case 1648341224:
				{
					return new global::haxe.lang.Closure(this, "GetRandomChest", 1648341224);
				}

				case 1433822133:
				{
					return new global::haxe.lang.Closure(this, "SetDefinition", 1433822133);
				}

				case 1247792625:
				{
					return this.gachas;
				}

				case 16751324:
				{
					return this.categories;
				}

				case 1812845971:
				{
					return this.definition;
				}

				default:
				{
					return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
				}

			}

		}


		public override double __hx_getField_f(string field, int hash, bool throwErrors, bool handleProperties)
		{
			if (( hash == 1812845971 )) 
			{
				return global::haxe.lang.Runtime.toDouble(this.definition);
			}
			else 
			{
				return base.__hx_getField_f(field, hash, throwErrors, handleProperties);
			}

		}


		public override object __hx_invokeField(string field, int hash, global::haxe.root.Array dynargs)
		{
			switch (hash)
			{
				case 590985715:
				{
					this.RemoveJsonFromCategoriesPrizes(global::haxe.lang.Runtime.toString(dynargs[0]));
					break;
				}

				case 178746963:
				{
					return this.Launch(global::haxe.lang.Runtime.toString(dynargs[0]));
				}

				case 1648341224:
				{
					return this.GetRandomChest(global::haxe.lang.Runtime.toString(dynargs[0]));
				}

				case 1433822133:
				{
					this.SetDefinition(global::haxe.lang.Runtime.toString(dynargs[0]));
					break;
				}

				default:
				{
					return base.__hx_invokeField(field, hash, dynargs);
				}

			}

			// The two void methods fall through here, so dynamic calls to them report null.
			return null;
		}


		public override void __hx_getFields(global::haxe.root.Array baseArr)
		{
			baseArr.push("gachas");
			baseArr.push("categories");
			baseArr.push("definition");
			base.__hx_getFields(baseArr);
		}


	}
}
