/*
 * Runs the Haxe-compiled rules and gacha code from C#. It covers the building test suite with its
 * printed report captured, a gacha rolled many times against a small definition, and a definition
 * the gacha parser builds from two sheets published on a local SheetsFeed. Two static hooks, the
 * runner's print and the parser's feedsUrl, are swapped for the test and restored in finally
 * blocks, so later tests see the originals.
 */
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The Haxe-generated parts on the Haxe runtime stand-in: the building rules tests and a gacha
    /// roll.
    /// </summary>
    public class HaxeRulesTests
    {
        [Fact]
        public void DoTestsRunnerPassesEveryStandingTest()
        {
            StringBuilder report = new StringBuilder();
            var print = haxe.unit.TestRunner.print;
            // Output goes into report instead of the normal print, so the summary line can be
            // asserted.
            haxe.unit.TestRunner.print = v => report.Append(v);
            try
            {
                zaltanix.buildings.test.DoTests.main();
            }
            finally
            {
                haxe.unit.TestRunner.print = print;
            }
            // The exact summary fixes the count at seven; adding or removing a building test
            // changes this string.
            Assert.Contains("OK 7 tests, 0 failed, 7 success", report.ToString());
        }

        [Fact]
        public void GachaRollFollowsWeightsAndQuantities()
        {
            var gacha = new zaltanix.gacha.GachaController();
            // Chest a weighs 3 and gives two coins prizes each forced to 5, chest b weighs 1 and
            // gives one gems prize in the range 2-4, and a weight-0 chest never wins; the empty
            // gacha holds only such a chest.
            gacha.SetDefinition("{\"categories\":{\"coins\":[{\"type\":\"gold\"}],\"gems\":[{\"type\":\"gems\"}]},\"gachas\":{" +
                "\"box\":[{\"id\":\"a\",\"weight\":3,\"prizes\":[{\"category\":\"coins\",\"qty\":2,\"force_qty\":\"5\"}]}," +
                "{\"id\":\"b\",\"weight\":1,\"prizes\":[{\"category\":\"gems\",\"qty\":1,\"force_qty\":\"2-4\"}]}," +
                "{\"id\":\"never\",\"weight\":0,\"prizes\":[]}]," +
                "\"empty\":[{\"id\":\"never\",\"weight\":0,\"prizes\":[]}]}}");
            int gold = 0;
            for (int i = 0; i < 2000; i++)
            {
                // Launch returns JSON array text, parsed here to read each prize's type and value.
                JArray prizes = JArray.Parse(gacha.Launch("box"));
                if ((string)prizes[0]["type"] == "gold")
                {
                    gold++;
                    Assert.Equal(2, prizes.Count);
                    Assert.All(prizes, p => Assert.Equal(5, (int)p["value"]));
                }
                else
                {
                    Assert.Single(prizes);
                    Assert.InRange((int)prizes[0]["value"], 2, 4);
                }
            }
            // Weights 3 and 1: three rolls in four give the first chest (1500 +- 5 sd).
            Assert.InRange(gold, 1400, 1600);
            // A gacha whose only chest weighs 0 yields an empty array, while an unknown gacha id
            // yields null.
            Assert.Equal("[]", gacha.Launch("empty"));
            Assert.Null(gacha.Launch("unknown"));
        }
        [Fact]
        public void ParserTurnsTwoServedSheetsIntoADefinition()
        {
            using (var feed = new SheetsFeed.SheetsFeed())
            {
                // The parser's static feedsUrl is pointed at the local feed and put back in the
                // finally block.
                string url = zaltanix.gachaparser.GachaParser.feedsUrl;
                zaltanix.gachaparser.GachaParser.feedsUrl = feed.Url;
                try
                {
                    // Sheet 1 holds one chest row: weight 1, prize1 coins with qty 2 and a forced
                    // 7 marked Yes for highlight, and prize2 set to "empty".
                    var row = new System.Collections.Generic.Dictionary<string, string> {
                        ["name"] = "c1", ["weight"] = "1", ["forcetotal"] = "0", ["forcetotalcolumns"] = "",
                        ["roulettename"] = "daily", ["prize1"] = "coins", ["qty1"] = "2", ["forceqty1"] = "7", ["hightlight1"] = "Yes",
                        ["prize2"] = "empty" };
                    feed.Publish("sheet", 1, new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>> { row });
                    // Sheet 2 maps the coins category to two types, gold and silver, both with
                    // json coin.
                    feed.Publish("sheet", 2, new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>> {
                        new System.Collections.Generic.Dictionary<string, string> { ["category"] = "coins", ["type"] = "gold", ["json"] = "coin" },
                        new System.Collections.Generic.Dictionary<string, string> { ["category"] = "coins", ["type"] = "silver", ["json"] = "coin" } });
                    var gacha = new zaltanix.gacha.GachaController();
                    // ParseExcelGachasStd reads sheet 1 and, through the same feed, the category
                    // sheet; the roulettename daily becomes the gacha id launched next.
                    gacha.SetDefinition(zaltanix.gachaparser.GachaParser.ParseExcelGachasStd("sheet", 1));
                    JArray prizes = JArray.Parse(gacha.Launch("daily"));
                    // qty 2 with probability 1: both prizes of the category, each worth the forced 7.
                    Assert.Equal(new[] { "gold", "silver" }, prizes.Select(p => (string)p["type"]).OrderBy(t => t));
                    Assert.All(prizes, p => { Assert.Equal(7, (int)p["value"]); Assert.Equal("coin", (string)p["json"]); Assert.True((bool)p["highlight"]); });
                }
                finally
                {
                    zaltanix.gachaparser.GachaParser.feedsUrl = url;
                }
            }
        }
    }
}
