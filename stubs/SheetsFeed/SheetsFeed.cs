// Stands in for the published spreadsheets' list feeds (Google Sheets v3 "feeds/list/<id>/<sheet>/public/values?alt=json")
// that GachaParser downloads: a local HTTP feed on 127.0.0.1 serving the sheets published to it.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace SheetsFeed
{
    public class SheetsFeed : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, List<Dictionary<string, string>>> _sheets = new Dictionary<string, List<Dictionary<string, string>>>();
        private readonly Thread _thread;

        /// <summary>The feeds' base address, "http://127.0.0.1:port/feeds/list/".</summary>
        public string Url { get; }

        public SheetsFeed()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/feeds/list/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        /// <summary>Publishes a sheet: one row a dictionary of column name (lower case, as the feed names them) to cell text.</summary>
        public void Publish(string spreadsheetId, int sheet, List<Dictionary<string, string>> rows)
        {
            lock (_sheets) _sheets[spreadsheetId + "/" + sheet] = rows;
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); } catch { return; }
                // <id>/<sheet>/public/values
                string[] path = context.Request.Url.AbsolutePath.Substring("/feeds/list/".Length).Split('/');
                List<Dictionary<string, string>> rows = null;
                lock (_sheets) if (path.Length >= 2) _sheets.TryGetValue(path[0] + "/" + path[1], out rows);
                if (rows == null)
                {
                    context.Response.StatusCode = 400;
                    context.Response.Close();
                    continue;
                }
                JArray entry = new JArray();
                foreach (Dictionary<string, string> row in rows)
                {
                    JObject cells = new JObject();
                    // Each entry holds only its gsx$ column cells, each as {"$t": text}, while the
                    // real list feed's entries also carry fields such as id, title and content.
                    foreach (KeyValuePair<string, string> cell in row) cells["gsx$" + cell.Key] = new JObject { ["$t"] = cell.Value };
                    entry.Add(cells);
                }
                byte[] body = Encoding.UTF8.GetBytes(new JObject { ["feed"] = new JObject { ["entry"] = entry } }.ToString());
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            try { _listener.Stop(); _listener.Close(); } catch (ObjectDisposedException) { }
        }
    }
}
