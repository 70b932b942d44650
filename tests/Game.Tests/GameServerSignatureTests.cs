/*
 * Starts the game server on a free port and posts a User/Register form whose data field holds JSON
 * and whose data2 field holds its MD5. A correct hash gets result 1, while the hash of altered
 * text gets result 0 with errorCode 5.
 */
using System.Collections.Generic;
using System.Net.Http;
using Xunit;

namespace Game.Tests
{
    public class GameServerSignatureTests
    {
        [Fact]
        public void CallWithWrongSignatureIsRefused()
        {
            using var server = new GameServer.GameServer(GameServer.GameServer.FreePort());
            server.Start();
            using var client = new HttpClient();
            string data = "{\"country\":\"ES\"}";

            // Post blocks on Result twice, so each request has finished before its assertion runs.
            string Post(string sign) => client.PostAsync(server.Url + "User/Register", new FormUrlEncodedContent(new Dictionary<string, string> { ["data"] = data, ["data2"] = sign }))
                .Result.Content.ReadAsStringAsync().Result;

            Assert.Contains("\"result\":1", Post(GameServer.GameServer.Md5(data)));
            Assert.Equal("{\"result\":0,\"errorCode\":5}", Post(GameServer.GameServer.Md5(data + "x")));
        }
    }
}
