// Stand-in for the BriroRen e-commerce server, which cannot be reached from here: a small
// replacement on 127.0.0.1 that serves every path BriroRenService and DalbeVik.Http.HttpClient use,
// from the data file briroren-data.json (merchants, their authorization codes and orders).
// Run: mono BriroRenServer.exe PORT [DATA_FOLDER]. The data folder gets a copy of the data file on
// first start and keeps what changes: tokens issued, orders marked exported, tax code updates
// (briroren-data.json), log lines (log-messages.txt) and support cases (support/TICKET/FIELD).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BriroRenServer
{
    public class Server
    {
        public const string DataFile = "briroren-data.json";
        private const string Qb = "/rest/merchant/quickbooks/";
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        private readonly HttpListener _listener = new HttpListener();
        private readonly JObject _data;

        public string DataFolder { get; }

        public Server(string dataFolder)
        {
            DataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            string path = Path.Combine(dataFolder, DataFile);
            if (!File.Exists(path))
                File.Copy(Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), DataFile), path);
            _data = JObject.Parse(File.ReadAllText(path));
        }

        public static void Main(string[] args)
        {
            var server = new Server(args.Length > 1 ? args[1] : "briroren-data");
            server.Start(int.Parse(args[0]));
            Console.WriteLine("BriroRen replacement server on http://127.0.0.1:" + args[0] + ", data in " + Path.GetFullPath(server.DataFolder));
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(int port)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); } catch (Exception) { return; }
                    _ = Task.Run(() => Handle(context));
                }
            });
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            int status = 200;
            JObject answer;
            try
            {
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                lock (_data) answer = Answer(context.Request, body.ToArray(), ref status);
            }
            catch (Exception e)
            {
                status = 500;
                answer = Error(500, e.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JObject Answer(HttpListenerRequest request, byte[] body, ref int status)
        {
            string path = request.Url.AbsolutePath;
            var merchants = (JArray)_data["merchants"];
            if (path == "/rest/v2/oauth/token")
            {
                Dictionary<string, string> form = Encoding.UTF8.GetString(body).Split('&').Select(pair => pair.Split('='))
                    .ToDictionary(pair => pair[0], pair => WebUtility.UrlDecode(pair.Length > 1 ? pair[1] : ""));
                form.TryGetValue("code", out string code);
                form.TryGetValue("refresh_token", out string refresh);
                JToken grantee = form["grant_type"] == "authorization_code"
                    ? merchants.FirstOrDefault(m => code != null && (string)m["authorization_code"] == code)
                    : merchants.FirstOrDefault(m => form["grant_type"] == "refresh_token" && Has(m, "refresh_tokens", refresh));
                if (grantee == null)
                {
                    status = 400;
                    return new JObject { ["error"] = "invalid_grant", ["error_description"] = "The authorization code or refresh token is not valid." };
                }
                string access = Guid.NewGuid().ToString("N");
                refresh ??= Guid.NewGuid().ToString("N");
                Add(grantee, "access_tokens", access);
                Add(grantee, "refresh_tokens", refresh);
                Save();
                return new JObject { ["access_token"] = access, ["token_type"] = "bearer", ["expires_in"] = 2592000, ["refresh_token"] = refresh, ["scope"] = "quickbooks" };
            }

            string token = (request.Headers["Authorization"] ?? "").Replace("Bearer ", "");
            JToken merchant = merchants.FirstOrDefault(m => Has(m, "access_tokens", token));
            if (!path.StartsWith(Qb))
            {
                status = 404;
                return Error(404, "No such path: " + path);
            }
            if (merchant == null)
            {
                status = 401;
                return Error(401, "Invalid or expired access token.");
            }

            string[] parts = path.Substring(Qb.Length).Split('/');
            var orders = (JArray)merchant["orders"];
            var success = new JObject { ["success"] = true };
            switch (parts[0])
            {
                case "identifyMe":
                    success["merchant_id"] = merchant["merchant_id"];
                    return success;
                case "logMessages":
                    string id = (string)merchant["merchant_id"];
                    File.AppendAllLines(Path.Combine(DataFolder, "log-messages.txt"),
                        JObject.Parse(Encoding.UTF8.GetString(body))["log_messages"].Select(line => id + "|" + line));
                    return success;
                case "tax_codes_update":
                    foreach (JToken update in JObject.Parse(Encoding.UTF8.GetString(body))["tax_code_updates"])
                    {
                        JToken code = merchant["tax_codes"]?.FirstOrDefault(c => (string)c["record_oid"] == (string)update["record_oid"]);
                        if (code == null) return Error(200, "No tax code " + update["record_oid"]);
                        code["accounting_code"] = update["accounting_code"];
                    }
                    Save();
                    return success;
                case "supportCase":
                    string ticket = "BR-" + (Directory.Exists(Path.Combine(DataFolder, "support")) ? Directory.GetDirectories(Path.Combine(DataFolder, "support")).Length + 1 : 1);
                    string folder = Directory.CreateDirectory(Path.Combine(DataFolder, "support", ticket)).FullName;
                    string boundary = "--" + request.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim('"');
                    foreach (string part in Latin1.GetString(body).Split(new[] { boundary }, StringSplitOptions.None))
                    {
                        int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                        Match name = Regex.Match(part, "\\bname=\"([^\"]+)\"");
                        if (split < 0 || !name.Success) continue;
                        File.WriteAllText(Path.Combine(folder, name.Groups[1].Value), part.Substring(split + 4, part.Length - split - 6), Latin1);
                    }
                    success["ticket_id"] = ticket;
                    return success;
                case "orders" when parts.Length == 2 && parts[1] == "needingExporting":
                    success["orders"] = new JArray(orders.Where(o => !Has(merchant, "exported", (string)o["order_id"])));
                    return success;
                case "orders" when parts.Length == 2:
                    success["orders"] = new JArray(orders.Where(o => (string)o["order_id"] == parts[1]));
                    return success;
                case "orders" when parts.Length == 3 && parts[2] == "markExported":
                    if (!orders.Any(o => (string)o["order_id"] == parts[1]) || Has(merchant, "exported", parts[1]))
                        return Error(200, "Order " + parts[1] + " is not waiting for export.");
                    Add(merchant, "exported", parts[1]);
                    Save();
                    return success;
            }
            status = 404;
            return Error(404, "No such path: " + path);
        }

        private static bool Has(JToken merchant, string list, string value)
        {
            return value != null && merchant[list] is JArray values && values.Any(v => (string)v == value);
        }

        private static void Add(JToken merchant, string list, string value)
        {
            if (!(merchant[list] is JArray values)) merchant[list] = values = new JArray();
            values.Add(value);
        }

        private static JObject Error(int status, string message)
        {
            return new JObject
            {
                ["success"] = false,
                ["error"] = new JObject { ["status"] = status, ["error_code"] = "BR-" + status, ["user_message"] = message, ["developer_message"] = message }
            };
        }

        private void Save()
        {
            File.WriteAllText(Path.Combine(DataFolder, DataFile), _data.ToString(Formatting.Indented));
        }
    }
}
