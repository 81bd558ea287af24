// Stand-in for the land registry's web service, which cannot be reached from here. It answers the
// library's SOAP calls over HTTPS with a required client certificate (createRequest, getEvents,
// loadEventDetails, deleteEvents) and has an operator interface on a plain-HTTP localhost port that
// adds events for a request from the operator's own data:
//   POST /operator/status?request=N&code=C&message=M
//   POST /operator/document?request=N&type=T&num=X&name=F   (body: the document's zip)
//   POST /operator/receipt?request=N                         (body: the receipt's zip)
// Usage: dotnet run --project stubs/RegistryService -- [certs folder] [https port] [operator port] [data folder]
using System.Security.Authentication;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using Microsoft.AspNetCore.Server.Kestrel.Https;

string certs = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "certs");
int port = args.Length > 1 ? int.Parse(args[1]) : 4433;
int operatorPort = args.Length > 2 ? int.Parse(args[2]) : 4480;
string data = args.Length > 3 ? args[3] : Path.Combine(Path.GetTempPath(), "registry-service");
Directory.CreateDirectory(data);

var ca = X509Certificate2.CreateFromPem(File.ReadAllText(Path.Combine(certs, "ca.crt")));
var serverCertificate = X509CertificateLoader.LoadPkcs12FromFile(Path.Combine(certs, "server.pfx"), "support");
var registry = new Registry(data);

var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(kestrel =>
{
    kestrel.ListenLocalhost(port, listen => listen.UseHttps(https =>
    {
        https.ServerCertificate = serverCertificate;
        https.SslProtocols = SslProtocols.Tls12;
        https.ClientCertificateMode = ClientCertificateMode.RequireCertificate;
        https.ClientCertificateValidation = (certificate, chain, errors) => IssuedBy(certificate, ca);
    }));
    kestrel.ListenLocalhost(operatorPort);
});
var app = builder.Build();

app.Run(async context =>
{
    try
    {
        if (context.Connection.LocalPort == port)
        {
            var envelope = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
            context.Response.ContentType = "text/xml; charset=utf-8";
            await context.Response.WriteAsync(registry.Answer(envelope, context.Connection.ClientCertificate));
            return;
        }
        var query = context.Request.Query;
        var body = new MemoryStream();
        await context.Request.Body.CopyToAsync(body);
        string eventId = context.Request.Path.Value switch
        {
            "/operator/status" => registry.AddStatus(query["request"], query["code"], query["message"]),
            "/operator/document" => registry.AddDocument(query["request"], query["type"], query["num"], query["name"], body.ToArray()),
            "/operator/receipt" => registry.AddReceipt(query["request"], body.ToArray()),
            _ => throw new ArgumentException("Unknown operator call " + context.Request.Path)
        };
        await context.Response.WriteAsync(eventId + "\n");
    }
    catch (ArgumentException e)
    {
        context.Response.StatusCode = 400;
        await context.Response.WriteAsync(e.Message + "\n");
    }
});
Console.WriteLine($"Registry service stand-in: https://localhost:{port}/cxf/External, operator http://localhost:{operatorPort}/operator/");
app.Run();

static bool IssuedBy(X509Certificate2 certificate, X509Certificate2 ca)
{
    using var chain = new X509Chain();
    chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
    chain.ChainPolicy.CustomTrustStore.Add(ca);
    chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
    return chain.Build(certificate);
}

/// <summary>
/// The service's state: the requests it took with their senders' certificates, and the events the
/// operator added, in order.
/// </summary>
class Registry
{
    record Event(string Id, DateTime Date, string RequestNumber, string Type, string DetailsXml, byte[] Binary);

    static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
    readonly object _lock = new object();
    readonly string _data;
    readonly Dictionary<string, X509Certificate2> _senders = new Dictionary<string, X509Certificate2>();
    readonly List<Event> _events = new List<Event>();
    int _lastRequest;
    int _lastEvent;
    DateTime _lastDate;

    public Registry(string data)
    {
        _data = data;
    }

    /// <summary>
    /// Answers one SOAP call, found by the local name of the body's element; the answer's element
    /// takes the namespace the call used and its children none.
    /// </summary>
    public string Answer(XDocument envelope, X509Certificate2 sender)
    {
        var call = envelope.Root.Element(Soap + "Body").Elements().First();
        string Value(string name) => call.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value ?? "";
        object[] content;
        lock (_lock)
        {
            switch (call.Name.LocalName)
            {
                case "createRequest":
                    content = CreateRequest(Value("region"), Value("requestType"), Value("requestData"), sender);
                    break;
                case "getEvents":
                    string last = Value("lastEventID");
                    int from = _events.FindIndex(e => e.Id == last) + 1;
                    content = new object[] { Status(true, "") }.Concat(_events.Skip(from).Select(e => new XElement("events",
                        new XElement("eventID", e.Id), new XElement("eventDate", e.Date.ToString("yyyy-MM-ddTHH:mm:ss.fffffff")),
                        new XElement("requestNumber", e.RequestNumber), new XElement("eventType", e.Type)))).ToArray();
                    break;
                case "loadEventDetails":
                    var found = _events.FirstOrDefault(e => e.Id == Value("eventID"));
                    content = found == null
                        ? new object[] { Status(false, "Событие не найдено") }
                        : new object[] { Status(true, ""), new XElement("detailsXML", found.DetailsXml),
                                         found.Binary == null ? null : new XElement("binary", Convert.ToBase64String(found.Binary)) };
                    break;
                case "deleteEvents":
                    var ids = call.Elements().Select(e => e.Value).ToHashSet();
                    _events.RemoveAll(e => ids.Contains(e.Id));
                    content = new object[] { Status(true, "") };
                    break;
                default:
                    content = new object[] { Status(false, "Неизвестная операция " + call.Name.LocalName) };
                    break;
            }
        }
        var answer = new XElement(call.Name.Namespace + (call.Name.LocalName + "Response"), content);
        return new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body", answer))).ToString(SaveOptions.DisableFormatting);
    }

    object[] CreateRequest(string region, string requestType, string requestData, X509Certificate2 sender)
    {
        byte[] archive = Convert.FromBase64String(requestData);
        if (region.Trim().Length == 0 || requestType.Trim().Length == 0 || archive.Length == 0)
        {
            return new object[] { Status(false, "Не заполнены код региона, тип запроса или архив запроса") };
        }
        string number = $"{region.Trim()}-{++_lastRequest:D6}";
        File.WriteAllBytes(Path.Combine(_data, number + ".zip"), archive);
        _senders[number] = sender;
        return new object[] { Status(true, ""), new XElement("requestNumber", number) };
    }

    static XElement Status(bool result, string message)
    {
        return new XElement("status", new XElement("result", result ? "true" : "false"), new XElement("message", message));
    }

    public string AddStatus(string request, string code, string message)
    {
        return Add(request, "STATUS", new XElement("status", new XElement("code", code ?? ""), new XElement("message", message ?? "")), null);
    }

    public string AddDocument(string request, string type, string num, string name, byte[] zip)
    {
        return Add(request, "OUTDOC", new XElement("document", new XElement("type", type ?? ""), new XElement("num", num ?? ""), new XElement("name", name ?? "")), zip);
    }

    /// <summary>
    /// The receipt is enveloped (CMS) for the certificate that sent the request.
    /// </summary>
    public string AddReceipt(string request, byte[] zip)
    {
        X509Certificate2 sender;
        lock (_lock)
        {
            if (request == null || !_senders.TryGetValue(request, out sender))
                throw new ArgumentException("Запрос " + request + " не поступал в сервис");
        }
        var envelope = new EnvelopedCms(new ContentInfo(zip));
        envelope.Encrypt(new CmsRecipient(sender));
        return Add(request, "RECEIPT", new XElement("receipt"), envelope.Encode());
    }

    string Add(string request, string type, XElement details, byte[] binary)
    {
        if (string.IsNullOrEmpty(request)) throw new ArgumentException("Не указан номер запроса");
        lock (_lock)
        {
            // Each event is later than the one before, so the client's latest event is the last one it got.
            var date = DateTime.Now;
            if (date <= _lastDate) date = _lastDate.AddMilliseconds(1);
            _lastDate = date;
            string id = $"EV-{++_lastEvent:D6}";
            _events.Add(new Event(id, date, request, type, details.ToString(SaveOptions.DisableFormatting), binary));
            return id;
        }
    }
}
