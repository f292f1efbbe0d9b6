// STAND-IN for the local fiscal service that the plug-in calls over HTTP (IVGEfiscalApi), which
// can't be had here. A small HttpListener server on a loopback port that serves the paths and
// bodies the plug-in's client and DTO classes use and does the work in memory: operators,
// articles, invoices (numbered, summed, taxed, refunded, copied), deposits and withdrawals, and
// the printer settings that shape what it "prints" (one line on its output per document).
//   FiscalService.exe --key KEY [--port 18566] [--operators CODE=Name,...] [--not-configured] [--offline]
// --offline: deposits stay pending, as when the tax authority can't be reached.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FiscalService
{
    public class FiscalServer : IDisposable
    {
        private const string BusinessUnit = "bu001";
        private const string Tcr = "tcr001";
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _apiKey;
        private readonly TextWriter _out;
        private readonly List<JObject> _operators;
        private readonly List<JObject> _articles = new List<JObject>();
        private readonly Dictionary<int, JObject> _invoices = new Dictionary<int, JObject>();
        private readonly HashSet<int> _refunded = new HashSet<int>();
        private readonly List<JObject> _pendingDeposits = new List<JObject>();
        private bool _initialDepositDone;
        private decimal _cash;
        private string _printerType = "EscPos";
        private string _receiptLayout = "Slip";

        public FiscalServer(int port, string apiKey, IEnumerable<(string Code, string Name)> operators, TextWriter output)
        {
            _apiKey = apiKey;
            _out = output;
            _operators = operators.Select(o => new JObject
            {
                ["uuid"] = Guid.NewGuid(), ["name"] = o.Name, ["operatorCode"] = o.Code,
                ["isAdmin"] = false, ["updatedAt"] = DateTime.Now, ["status"] = 1
            }).ToList();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public bool Configured { get; set; } = true;
        public bool Offline { get; set; }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    try { Handle(_listener.GetContext()); }
                    catch (HttpListenerException) { }
                    catch (ObjectDisposedException) { }
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Close();

        private sealed class ApiError : Exception
        {
            public ApiError(int status, string message) : base(message) { Status = status; }
            public int Status { get; }
        }

        private void Handle(HttpListenerContext context)
        {
            int status = 200;
            JToken answer;
            try
            {
                lock (_invoices)
                {
                    if (context.Request.Headers["Authorization"] != "Bearer " + _apiKey)
                        throw new ApiError(401, "Missing or wrong API key");
                    var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    answer = Route(context.Request.HttpMethod, context.Request.Url, body.Length == 0 ? new JObject() : JObject.Parse(body));
                }
            }
            catch (Exception e)
            {
                status = e is ApiError api ? api.Status : 400;
                answer = new JObject { ["statusCode"] = status, ["messageCode"] = null, ["message"] = e.Message, ["details"] = null };
            }
            var bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JToken Route(string method, Uri url, JObject body)
        {
            var path = url.AbsolutePath.TrimEnd('/').Split('/').Skip(2).ToArray(); // after "/api"
            var route = method + " " + string.Join("/", path.Select((p, i) => i == 1 && p != "search" && p != "initial" && p != "withdraw" ? "{id}" : p));
            switch (route)
            {
                case "GET status": return Status();
                case "GET users": return new JArray(_operators);
                case "POST settings":
                    _printerType = (string)body["printerType"] ?? _printerType;
                    _receiptLayout = (string)body["receiptLayout"] ?? _receiptLayout;
                    return new JObject { ["printerType"] = _printerType, ["receiptLayout"] = _receiptLayout };
                case "POST articles": return CreateArticle(body);
                case "POST articles/search": return SearchArticles(body);
                case "POST articles/{id}": return UpdateArticle(path[1], url.Query, body);
                case "POST invoices": return Issue(body, (JObject)body["invoiceRequest"]);
                case "DELETE invoices/{id}": return FullRefund(InvoiceById(path[1]), body);
                case "POST invoices/{id}/copy":
                    var copy = InvoiceById(path[1]);
                    Print(body, "COPY", copy);
                    return copy["response"];
                case "POST deposits/initial": return Deposit(body);
                case "POST deposits/withdraw": return Withdraw(body);
                default: throw new ApiError(404, $"No such path: {method} {url.AbsolutePath}");
            }
        }

        /// <summary>Reports the state, then registers the pending deposits (unless offline).</summary>
        private JObject Status()
        {
            var status = new JObject
            {
                ["serialNumber"] = "STANDIN-0001", ["versionCode"] = 1, ["isConfigured"] = Configured, ["efiEnvironment"] = "TEST",
                ["requireInitialDeposit"] = !_initialDepositDone, ["allowedInitialDeposit"] = !_initialDepositDone,
                ["efiQueueSize"] = _pendingDeposits.Count
            };
            if (!Offline)
            {
                foreach (var deposit in _pendingDeposits)
                {
                    _cash += (decimal)deposit["amount"];
                    deposit["registrationStatus"] = "Registered";
                    deposit["registeredAt"] = DateTime.Now;
                    _initialDepositDone = true;
                }
                _pendingDeposits.Clear();
            }
            return status;
        }

        private void RequireConfigured()
        {
            if (!Configured) throw new ApiError(503, "The fiscal service is not configured");
        }

        private JObject Operator(JToken uuid) =>
            _operators.FirstOrDefault(o => (string)o["uuid"] == (string)uuid) ?? throw new ApiError(400, $"Unknown operator {uuid}");

        private JObject NewDeposit(string type, JObject body)
        {
            RequireConfigured();
            return new JObject
            {
                ["uuid"] = Guid.NewGuid(), ["businessUnitCode"] = BusinessUnit, ["tcrCode"] = Tcr, ["depositType"] = type,
                ["createdAt"] = DateTime.Now, ["createdBy"] = Operator(body["userUuid"])["name"], ["amount"] = body["amount"]
            };
        }

        private static JObject Refuse(JObject deposit, string message)
        {
            deposit["registrationStatus"] = "Error";
            deposit["registrationError"] = new JObject { ["message"] = message };
            return deposit;
        }

        private JObject Deposit(JObject body)
        {
            var deposit = NewDeposit("Initial", body);
            if (_initialDepositDone)
                return Refuse(deposit, "The initial deposit is already registered");
            deposit["registrationStatus"] = "Pending";
            _pendingDeposits.Add(deposit);
            return deposit;
        }

        private JObject Withdraw(JObject body)
        {
            var deposit = NewDeposit("Withdraw", body);
            var amount = (decimal)body["amount"];
            if (amount > _cash)
                return Refuse(deposit, $"Not enough cash: {_cash}");
            _cash -= amount;
            deposit["registrationStatus"] = "Registered";
            deposit["registeredAt"] = DateTime.Now;
            return deposit;
        }

        private static readonly string[] ArticleProperties = { "name", "uom", "gtin", "price", "label", "taxRate" };

        private JObject CreateArticle(JObject body)
        {
            var article = new JObject { ["uuid"] = Guid.NewGuid(), ["articleId"] = _articles.Count + 1, ["priceLocked"] = false, ["status"] = 1 };
            foreach (var name in ArticleProperties)
                article[name] = body[name];
            _articles.Add(article);
            return article;
        }

        private JObject ArticleByUuid(string uuid) =>
            _articles.FirstOrDefault(a => (string)a["uuid"] == uuid) ?? throw new ApiError(404, $"Unknown article {uuid}");

        private JObject UpdateArticle(string uuid, string query, JObject body)
        {
            var article = ArticleByUuid(uuid);
            var listed = Uri.UnescapeDataString(query.TrimStart('?')).Split('&')
                .Where(p => p.StartsWith("properties=")).SelectMany(p => p.Substring(11).Split(','));
            foreach (var name in listed.Select(n => ArticleProperties.FirstOrDefault(p => string.Equals(p, n, StringComparison.OrdinalIgnoreCase))).Where(n => n != null))
                article[name] = body[name];
            return article;
        }

        private static int Compare(JToken token, string value) =>
            decimal.TryParse((string)token, NumberStyles.Number, CultureInfo.InvariantCulture, out var a)
            && decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var b)
                ? a.CompareTo(b)
                : string.CompareOrdinal((string)token, value);

        private static bool Matches(JObject article, JToken condition)
        {
            var token = article[(string)condition["property"]];
            var isNull = token == null || token.Type == JTokenType.Null;
            var value = (string)condition["value"];
            switch ((string)condition["op"])
            {
                case "IS_NULL": return isNull;
                case "IS_NOT_NULL": return !isNull;
                case "==": return !isNull && Compare(token, value) == 0;
                case "!=": return isNull || Compare(token, value) != 0;
                case ">": return !isNull && Compare(token, value) > 0;
                case "<": return !isNull && Compare(token, value) < 0;
                case ">=": return !isNull && Compare(token, value) >= 0;
                case "<=": return !isNull && Compare(token, value) <= 0;
                default: throw new ApiError(400, $"Unknown operator {condition["op"]}");
            }
        }

        private JArray SearchArticles(JObject body)
        {
            var conditions = body["filter"]?["conditions"]?.ToList() ?? new List<JToken>();
            var any = (string)body["filter"]?["type"] == "OR";
            IEnumerable<JObject> found = _articles.Where(a => conditions.Count == 0
                || (any ? conditions.Any(c => Matches(a, c)) : conditions.All(c => Matches(a, c))));
            var comparer = Comparer<JToken>.Create((x, y) => Compare(x, (string)y));
            foreach (var order in (body["order"] ?? new JArray()).Reverse())
            {
                var property = (string)order["property"];
                found = (string)order["direction"] == "-"
                    ? found.OrderByDescending(a => a[property], comparer)
                    : found.OrderBy(a => a[property], comparer);
            }
            var limit = (int?)body["limit"] ?? 0;
            return new JArray(limit > 0 ? found.Take(limit) : found);
        }

        private JObject InvoiceById(string id) =>
            int.TryParse(id, out var number) && _invoices.TryGetValue(number, out var invoice) ? invoice : throw new ApiError(404, $"Unknown invoice {id}");

        /// <summary>Checks, numbers, sums and taxes an invoice request, keeps it and prints it.</summary>
        private JToken Issue(JObject body, JObject request)
        {
            RequireConfigured();
            Operator(request["issuedBy"]);
            var items = (JArray)request["items"] ?? new JArray();
            foreach (var item in items)
                ArticleByUuid((string)item["articleUuid"]);
            if ((string)request["invoiceType"] == "Corrective")
            {
                var reference = (string)request["correctiveInvoice"]?["iicReference"];
                if (_invoices.Values.All(i => (string)i["response"]["iic"] != reference))
                    throw new ApiError(400, $"Corrected invoice {reference} is unknown");
            }

            var id = _invoices.Count + 1;
            var issuedAt = DateTime.Now;
            var total = items.Sum(i => (decimal)i["totalAmount"]);
            var iic = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes($"{Tcr}|{id}|{total}|{issuedAt:O}"))).Replace("-", "");
            var response = new JObject
            {
                ["uuid"] = Guid.NewGuid(), ["businessUnitCode"] = BusinessUnit, ["tcrCode"] = Tcr,
                ["invoiceId"] = id, ["invoiceOrdNumber"] = id, ["invoiceNumber"] = $"{BusinessUnit}/{id}/{issuedAt.Year}/{Tcr}",
                ["issuedAt"] = issuedAt, ["totalAmount"] = total, ["iic"] = iic, ["registrationStatus"] = "Registered",
                ["taxItems"] = new JArray(items.GroupBy(i => ((string)i["label"], (decimal)i["taxRate"])).Select(g =>
                {
                    var sum = g.Sum(i => (decimal)i["totalAmount"]);
                    var withoutTax = Math.Round(sum / (1 + g.Key.Item2 / 100m), 2);
                    return new JObject
                    {
                        ["label"] = g.Key.Item1, ["taxRate"] = g.Key.Item2,
                        ["totalAmountWithoutTax"] = withoutTax, ["taxAmount"] = sum - withoutTax
                    };
                }))
            };
            _cash += (request["payment"] ?? new JArray()).Where(p => (string)p["paymentType"] == "BankNote").Sum(p => (decimal)p["amount"]);
            var invoice = new JObject { ["request"] = request, ["response"] = response };
            _invoices[id] = invoice;
            Print(body, (string)request["invoiceType"] + " " + request["invoiceKind"], invoice);
            return response;
        }

        /// <summary>A new corrective invoice that reverses every line and payment of the one named.</summary>
        private JToken FullRefund(JObject invoice, JObject body)
        {
            var original = (JObject)invoice["request"];
            var id = (int)invoice["response"]["invoiceId"];
            if (!_refunded.Add(id))
                throw new ApiError(400, $"Invoice {id} is already refunded");
            var reversed = (JObject)original.DeepClone();
            foreach (var item in reversed["items"] ?? new JArray())
                foreach (var field in new[] { "quantity", "totalAmount" })
                    item[field] = -(decimal)item[field];
            foreach (var payment in reversed["payment"] ?? new JArray())
                payment["amount"] = -(decimal)payment["amount"];
            reversed["invoiceType"] = "Corrective";
            reversed["correctiveInvoice"] = new JObject
            {
                ["iicReference"] = invoice["response"]["iic"], ["issueDateTime"] = invoice["response"]["issuedAt"], ["correctiveInvoiceType"] = "Corrective"
            };
            return Issue(body, reversed);
        }

        private void Print(JObject body, string kind, JObject invoice)
        {
            if (body["print"]?.Type == JTokenType.Boolean && !(bool)body["print"])
                return;
            var response = invoice["response"];
            lock (_out)
                _out.WriteLine($"[printed {_printerType}/{_receiptLayout}] {kind} {response["invoiceNumber"]} total {response["totalAmount"]}");
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            string Option(string name, string fallback) =>
                args.SkipWhile(a => a != name).Skip(1).FirstOrDefault() ?? fallback;
            var key = Option("--key", null);
            if (key == null)
            {
                Console.Error.WriteLine("usage: FiscalService.exe --key KEY [--port 18566] [--operators CODE=Name,...] [--not-configured] [--offline]");
                return 2;
            }
            var port = int.Parse(Option("--port", "18566"));
            var operators = Option("--operators", "op101=Ana Kovac").Split(',').Select(o => o.Split('=')).Select(o => (o[0], o[1]));
            var output = TextWriter.Synchronized(Console.Out);
            using (var server = new FiscalServer(port, key, operators, output)
            {
                Configured = !args.Contains("--not-configured"),
                Offline = args.Contains("--offline")
            })
            {
                server.Start();
                output.WriteLine($"fiscal service stand-in listening on http://127.0.0.1:{port}/ (configured: {server.Configured})");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
