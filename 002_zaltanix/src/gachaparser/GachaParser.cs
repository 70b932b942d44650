/*
 * Builds the gacha definition JSON that GachaController.SetDefinition reads, from two published
 * spreadsheet sheets. One sheet lists categories and the other lists chests. Each sheet is fetched
 * with haxe.Http, and its onData callback turns feed entries into plain objects. The callback then
 * adds them to the shared all object: categories maps a category name to its {type, json} entries,
 * and gachas maps a roulette name to its chest objects. The chest objects use the keys Chest
 * reads: id, weight, force_total, force_total_columns and prizes. The calling thread polls the
 * callbacks' flags every 100 ms, then prints all as JSON.
 */
using System;
using zaltanix.gacha;
using haxe.ds;
using haxe.io;
namespace zaltanix.gachaparser
{
	public class GachaParser : global::haxe.lang.HxObject
	{
		public GachaParser(global::haxe.lang.EmptyObject empty)
		{
		}
		public GachaParser()
		{
			global::zaltanix.gachaparser.GachaParser.__hx_ctor_zaltanix_gachaparser_GachaParser(this);
		}
		public static void __hx_ctor_zaltanix_gachaparser_GachaParser(global::zaltanix.gachaparser.GachaParser __hx_this)
		{
		}
		/// <summary>
		/// Where the spreadsheet feeds are read from (a setting: runs and tests point it at a local feed).
		/// </summary>
		public static string feedsUrl = "http://spreadsheets.google.com/feeds/list/";

		/// <summary>
		/// Uses the default sheet numbers, 1 for prizes and 2 for categories.
		/// </summary>
		public static string ParseExcelGachasStd(string spreadsheetID, int firstPage)
		{
			return global::zaltanix.gachaparser.GachaParser.ParseExcelToJsonString(spreadsheetID, null, null);
		}


		public static string ParseExcelToJsonString(string spreadsheetID, object prizesSheetID, object categorySheetID)
		{
			global::zaltanix.gachaparser.GachaParser_ParseExcelToJsonString_63__Fun onDataCategories;
			global::zaltanix.gachaparser.GachaParser_ParseExcelToJsonString_106__Fun onDataPrizes;
			string urlCategories;
			string urlPrizes;
			// A null sheet id falls back to sheet 2 for categories and sheet 1 for prizes. The
			// value is boxed because the URL builder converts it with toString.
			object categorySheetID_sure = ( (categorySheetID == null) ? ( (object)(2) ) : categorySheetID);
			object prizesSheetID_sure = ( (prizesSheetID == null) ? ( (object)(1) ) : prizesSheetID);
			// One-element arrays are shared by reference with the callback objects, so a flag the
			// callback sets is visible to the waiting loop below.
			bool[] bCategories = new bool[]{ false};
			bool[] bPrizes = new bool[]{ false};
			object all = null;
			@StringMap<object> categories = new global::haxe.ds.StringMap<object>();
			@StringMap<object> gachas = new global::haxe.ds.StringMap<object>();
			// all carries two fields, categories and gachas, given by field hash and filled in
			// later by the callbacks.
			all = new global::haxe.lang.DynamicObject(new int[]{16751324, 1247792625}, new object[]{categories, gachas}, new int[0], new double[0]);
			onDataCategories = new global::zaltanix.gachaparser.GachaParser_ParseExcelToJsonString_63__Fun(((bool[]) (bCategories) ), ((object) (all)) );
			// The URL has the form feedsUrl + spreadsheetID + "/" + sheet +
			// "/public/values?alt=json".
			urlCategories = global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::zaltanix.gachaparser.GachaParser.feedsUrl, spreadsheetID), "/"), global::haxe.lang.Runtime.toString(categorySheetID_sure)), "/public/values?alt=json");
			global::haxe.Http http = new global::haxe.Http(urlCategories);
			http.onData = ((global::haxe.lang.Function) (onDataCategories) );
			// request(false) sends a GET, and the response body reaches onDataCategories.
			http.request(false);
			onDataPrizes = new global::zaltanix.gachaparser.GachaParser_ParseExcelToJsonString_106__Fun(((bool[]) (bPrizes) ), ((object) (all)) );
			urlPrizes = global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::zaltanix.gachaparser.GachaParser.feedsUrl, spreadsheetID), "/"), global::haxe.lang.Runtime.toString(prizesSheetID_sure)), "/public/values?alt=json");
			global::haxe.Http http1 = new global::haxe.Http(urlPrizes);
			http1.onData = ((global::haxe.lang.Function) (onDataPrizes) );
			http1.request(false);
			while ((! ( bCategories[0] ) ) && (! ( bPrizes[0] ) ))
			{

				// Blocks the calling thread between checks of the flags.
				global::System.Threading.Thread.Sleep(100);
			}

			return global::haxe.format.JsonPrinter.print(all, null, null);
		}


		/// <summary>
		/// Reads the text of one cell. The feed's "$t" key appears as "_t" because ParseFeedEntries
		/// rewrites every "$" to "_" before parsing.
		/// </summary>
		internal static object CellText(object row, string column, int hash)
		{
			return global::haxe.lang.Runtime.getField(global::haxe.lang.Runtime.getField(row, column, hash, true), "_t", 21301, true);
		}


		/// <summary>
		/// Overload for column names built at run time, such as "gsx_qty" + index, where no
		/// precomputed hash exists.
		/// </summary>
		internal static object CellText(object row, string column)
		{
			return global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(row, column), "_t", 21301, true);
		}


		internal static object ParseFeedEntries(double dataFloat, object dataDynamic)
		{
			// The runtime passes the callback argument either as a float or as an object. An
			// undefined object means the float slot holds the value.
			string data = ( ( dataDynamic == global::haxe.lang.Runtime.undefined ) ? global::haxe.lang.Runtime.toString(dataFloat) : global::haxe.lang.Runtime.toString(dataDynamic) );
			// The replacement applies to the whole text, so "gsx$name" keys become "gsx_name", and
			// any "$" inside cell values changes too.
			object feed = new global::haxe.format.JsonParser(global::haxe.root.StringTools.replace(data, "$", "_")).parseRec();
			// Returns feed.entry, the array of rows. The callbacks treat a null result as no rows
			// and only set their flag.
			return global::haxe.lang.Runtime.getField(global::haxe.lang.Runtime.getField(feed, "feed", 1136181086, true), "entry", 1887860850, true);
		}


	}


	/// <summary>
	/// onData handler for the prizes sheet: each row becomes one chest, appended under its roulette
	/// name.
	/// </summary>
	public class GachaParser_ParseExcelToJsonString_106__Fun : global::haxe.lang.Function
	{
		public bool[] bPrizes;
		public object all;
		public GachaParser_ParseExcelToJsonString_106__Fun(bool[] bPrizes, object all) : base(1, 0)
		{
			this.bPrizes = bPrizes;
			this.all = all;
		}


		public override object __hx_invoke1_o(double __fn_float1, object __fn_dyn1)
		{
			global::haxe.root.Array entries = ( (global::haxe.root.Array) (global::zaltanix.gachaparser.GachaParser.ParseFeedEntries(__fn_float1, __fn_dyn1)) );
			if (( entries == null ))
			{
				this.bPrizes[0] = true;
				return null;
			}
			int _g = 0;
			while (( _g < entries.length ))
			{

				object row = entries[_g];
				++_g;
				// Chest template: an empty id, empty prizes and force_total_columns arrays, and
				// weight and force_total set to 0.
				object chest = new global::haxe.lang.DynamicObject(new int[]{23515, 829087137, 1668924814}, new object[]{"", new global::haxe.root.Array(new object[]{}), new global::haxe.root.Array(new object[]{})}, new int[]{27685240, 1056771888}, new double[]{0, 0});
				global::haxe.lang.Runtime.setField(chest, "id", 23515, global::haxe.lang.Runtime.toString(global::zaltanix.gachaparser.GachaParser.CellText(row, "gsx_name", 676601310)));
				global::haxe.lang.Runtime.setField_f(chest, "weight", 27685240, global::haxe.lang.Runtime.toDouble(global::haxe.root.Std.parseInt(global::haxe.lang.Runtime.toString(global::zaltanix.gachaparser.GachaParser.CellText(row, "gsx_weight", 1613457355)))));
				global::haxe.lang.Runtime.setField_f(chest, "force_total", 1056771888, global::haxe.lang.Runtime.toDouble(global::haxe.root.Std.parseInt(global::haxe.lang.Runtime.toString(global::zaltanix.gachaparser.GachaParser.CellText(row, "gsx_forcetotal", 1699998156)))));
				// The column cell is split on commas and each part parsed as an int, so "1,3"
				// becomes [1, 3].
				global::haxe.root.Array columns = ( (global::haxe.root.Array) (global::haxe.lang.Runtime.callField(global::zaltanix.gachaparser.GachaParser.CellText(row, "gsx_forcetotalcolumns", 746050705), "split", 24046298, new global::haxe.root.Array(new object[]{","}))) );
				{
					int _g1 = 0;
					while (( _g1 < columns.length ))
					{

						string column = global::haxe.lang.Runtime.toString(columns[_g1]);
						++_g1;
						((global::haxe.root.Array) (global::haxe.lang.Runtime.getField(chest, "force_total_columns", 1668924814, true)) ).push(global::haxe.root.Std.parseInt(column));
					}

				}

				string gachaName = global::haxe.lang.Runtime.toString(global::zaltanix.gachaparser.GachaParser.CellText(row, "gsx_roulettename", 1998985170));
				// Prize columns are scanned as gsx_prize1, gsx_prize2 and so on, until a column is
				// missing or its cell reads "empty".
				int prizeIndex = 1;
				string prizeColumn = global::haxe.lang.Runtime.concat("gsx_prize", global::haxe.lang.Runtime.toString(prizeIndex));
				while (global::haxe.root.Reflect.hasField(row, prizeColumn))
				{

					// Prize template: empty category and force_qty, hightlight false, qty 0 and
					// probability 1.
					object prize = new global::haxe.lang.DynamicObject(new int[]{762063614, 1502407842, 1638619332}, new object[]{"", "", false}, new int[]{5645366, 198567605}, new double[]{0, 1});
					string category = global::haxe.lang.Runtime.toString(global::zaltanix.gachaparser.GachaParser.CellText(row, prizeColumn));
					if (string.Equals(category, "empty"))
					{

						break;
					}

					string index = global::haxe.lang.Runtime.toString(prizeIndex);
					global::haxe.lang.Runtime.setField(prize, "category", 762063614, category);
					global::haxe.lang.Runtime.setField_f(prize, "qty", 5645366, global::haxe.lang.Runtime.toDouble(global::haxe.root.Std.parseInt(global::haxe.lang.Runtime.toString(global::zaltanix.gachaparser.GachaParser.CellText(row, global::haxe.lang.Runtime.concat("gsx_qty", index))))));
					global::haxe.lang.Runtime.setField(prize, "force_qty", 1502407842, global::zaltanix.gachaparser.GachaParser.CellText(row, global::haxe.lang.Runtime.concat("gsx_forceqty", index)));
					string probabilityColumn = global::haxe.lang.Runtime.concat("gsx_probability", index);
					// Without a probability column the chance stays at 1.0. Launch's check then
					// passes every time, because random(10000) is always below 10000.
					if (global::haxe.root.Reflect.hasField(row, probabilityColumn))
					{

						global::haxe.lang.Runtime.setField_f(prize, "probability", 198567605, global::haxe.root.Std.parseFloat(global::haxe.lang.Runtime.toString(global::zaltanix.gachaparser.GachaParser.CellText(row, probabilityColumn))));
					}
					else 
					{

						global::haxe.lang.Runtime.setField_f(prize, "probability", 198567605, 1.0);
					}

					// Only the exact text "Yes" counts as highlighted. Any other cell text gives
					// false.
					bool highlight = string.Equals(global::haxe.lang.Runtime.toString(global::zaltanix.gachaparser.GachaParser.CellText(row, global::haxe.lang.Runtime.concat("gsx_hightlight", index))), "Yes");
					global::haxe.lang.Runtime.setField(prize, "hightlight", 1638619332, highlight);
					((global::haxe.root.Array) (global::haxe.lang.Runtime.getField(chest, "prizes", 829087137, true)) ).push(prize);
					++prizeIndex;
					prizeColumn = global::haxe.lang.Runtime.concat("gsx_prize", global::haxe.lang.Runtime.toString(prizeIndex));
				}

				global::haxe.ds.StringMap<object> gachas = ( (global::haxe.ds.StringMap<object>) (global::haxe.lang.Runtime.getField(this.all, "gachas", 1247792625, true)) );
				// The first row for a roulette name creates its list, and later rows with that
				// name append in sheet order.
				if (( gachas.@get(gachaName) == null ))
				{

					gachas.@set(gachaName, new global::haxe.root.Array(new object[]{}));
				}

				((global::haxe.root.Array) (gachas.@get(gachaName)) ).push(chest);
			}

			// Set only after every row is stored, so the waiting loop never prints half-filled
			// chests from this sheet.
			this.bPrizes[0] = true;
			return null;
		}


	}


	/// <summary>
	/// onData handler for the category sheet: each row becomes one {type, json} entry under its
	/// category name.
	/// </summary>
	public class GachaParser_ParseExcelToJsonString_63__Fun : global::haxe.lang.Function
	{
		public bool[] bCategories;
		public object all;
		public GachaParser_ParseExcelToJsonString_63__Fun(bool[] bCategories, object all) : base(1, 0)
		{
			this.bCategories = bCategories;
			this.all = all;
		}


		public override object __hx_invoke1_o(double __fn_float1, object __fn_dyn1)
		{
			global::haxe.root.Array entries = ( (global::haxe.root.Array) (global::zaltanix.gachaparser.GachaParser.ParseFeedEntries(__fn_float1, __fn_dyn1)) );
			if (( entries == null ))
			{
				this.bCategories[0] = true;
				return null;
			}
			int _g = 0;
			while (( _g < entries.length ))
			{

				object row = entries[_g];
				++_g;
				// Entry template with empty json and type, overwritten from the row's cells.
				object prize = new global::haxe.lang.DynamicObject(new int[]{1181237800, 1292432058}, new object[]{"", ""}, new int[0], new double[0]);
				string category = global::haxe.lang.Runtime.toString(global::zaltanix.gachaparser.GachaParser.CellText(row, "gsx_category", 1876532241));
				global::haxe.lang.Runtime.setField(prize, "type", 1292432058, global::haxe.lang.Runtime.toString(global::zaltanix.gachaparser.GachaParser.CellText(row, "gsx_type", 744332877)));
				global::haxe.lang.Runtime.setField(prize, "json", 1181237800, global::haxe.lang.Runtime.toString(global::zaltanix.gachaparser.GachaParser.CellText(row, "gsx_json", 633138619)));
				global::haxe.ds.StringMap<object> categories = ( (global::haxe.ds.StringMap<object>) (global::haxe.lang.Runtime.getField(this.all, "categories", 16751324, true)) );
				// The first row of a category creates its list, and later rows of that category
				// append in sheet order.
				if (( categories.@get(category) == null ))
				{

					categories.@set(category, new global::haxe.root.Array(new object[]{}));
				}

				((global::haxe.root.Array) (categories.@get(category)) ).push(prize);
			}

			// Signals the waiting loop once all category rows are stored.
			this.bCategories[0] = true;
			return null;
		}


	}
}
