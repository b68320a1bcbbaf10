// Stands in for the three web hosts the app names: an HTTP proxy on 127.0.0.1 that serves sos-alerts.example,
// sos-service.example and media-host.example itself, https:// through CONNECT and TLS with a certificate made at start.
// Arguments: the folder to write port and cert.pem to, and this project's folder (accounts.txt, wwwroot).
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

var hosts = new[] { "sos-alerts.example", "sos-service.example", "media-host.example" };
var accounts = File.ReadAllLines(Path.Combine(args[1], "accounts.txt")).Select(l => l.Split(' ')).Where(p => p.Length == 2)
    .ToDictionary(p => p[0], p => p[1], StringComparer.OrdinalIgnoreCase);
var tokens = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

var request = new CertificateRequest("CN=SosServer", ECDsa.Create(ECCurve.NamedCurves.nistP256), HashAlgorithmName.SHA256);
var names = new SubjectAlternativeNameBuilder();
foreach (var host in hosts)
    names.AddDnsName(host);
request.CertificateExtensions.Add(names.Build());
var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
File.WriteAllText(Path.Combine(args[0], "cert.pem"), certificate.ExportCertificatePem());

var listener = new TcpListener(IPAddress.Loopback, 0);
listener.Start();
var port = ((IPEndPoint)listener.LocalEndpoint).Port;
Console.WriteLine($"SosServer on 127.0.0.1:{port}");
File.WriteAllText(Path.Combine(args[0], "port"), port.ToString());
while (true)
    _ = Handle(await listener.AcceptTcpClientAsync());

async Task Handle(TcpClient client)
{
    using (client)
    {
        try
        {
            Stream stream = client.GetStream();
            var (method, target, host, body) = await Read(stream);
            if (method == "CONNECT")
            {
                await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                var tls = new SslStream(stream);
                await tls.AuthenticateAsServerAsync(certificate);
                stream = tls;
                (method, target, host, body) = await Read(stream);
                target = "https://" + host + target;
            }
            var uri = new Uri(target);
            var (status, content) = Serve(method, uri, body);
            Console.WriteLine($"{method} {uri} {body} -> {status}");
            await stream.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 {status} {(HttpStatusCode)status}\r\nContent-Length: {content.Length}\r\nConnection: close\r\n\r\n"));
            await stream.WriteAsync(content);
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e.Message);
        }
    }
}

(int, byte[]) Serve(string method, Uri uri, string body)
{
    var form = (method == "GET" ? uri.Query.TrimStart('?') : body).Split('&', StringSplitOptions.RemoveEmptyEntries)
        .Select(p => p.Split('=', 2)).GroupBy(p => p[0]).ToDictionary(g => g.Key, g => Uri.UnescapeDataString(g.Last().Last().Replace('+', ' ')));
    var user = form.GetValueOrDefault("userid") ?? "";
    var token = form.GetValueOrDefault("token") ?? "";
    var file = Path.Combine(args[1], "wwwroot", uri.AbsolutePath.TrimStart('/'));
    lock (tokens)
        switch (hosts.Contains(uri.Host) ? method + " " + uri.AbsolutePath : "")
        {
            case "GET /SOS/i/new.php":
            case "POST /SOS/i/check.php":
                return Status(accounts.TryGetValue(user, out var password) && password == form.GetValueOrDefault("pwd") ? 200 : 401);
            case "POST /SOS/i/device.php":
                if (!accounts.ContainsKey(user))
                    return Status(401);
                tokens.TryAdd(user, new HashSet<string>());
                tokens[user].Add(token);
                return Status(200);
            case "POST /SOS/i/deletetoken.php":
                return Status(tokens.TryGetValue(user, out var registered) && registered.Remove(token) ? 200 : 404);
            case var get when get.StartsWith("GET ") && File.Exists(file):
                return (200, File.ReadAllBytes(file));
            default:
                return Status(404);
        }
}

static (int, byte[]) Status(int status) => (status, Encoding.ASCII.GetBytes(((HttpStatusCode)status).ToString()));

static async Task<(string, string, string, string)> Read(Stream stream)
{
    var head = new List<byte>();
    var one = new byte[1];
    while (!Encoding.ASCII.GetString(head.ToArray()).EndsWith("\r\n\r\n"))
    {
        if (await stream.ReadAsync(one) == 0)
            throw new EndOfStreamException();
        head.Add(one[0]);
    }
    var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    foreach (var header in lines.Skip(1).Where(l => l.Contains(':')).Select(l => l.Split(':', 2)))
        headers[header[0].Trim()] = header[1].Trim();
    var body = new byte[int.Parse(headers.GetValueOrDefault("Content-Length") ?? "0")];
    await stream.ReadExactlyAsync(body);
    var parts = lines[0].Split(' ');
    return (parts[0], parts[1], headers.GetValueOrDefault("Host"), Encoding.UTF8.GetString(body));
}
