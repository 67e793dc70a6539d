// Stand-in for the Kaseya VSA REST API that IxtaLia calls; not a Kaseya server.
// It holds the user, organisations and agents of a data file and answers IxtaLia's calls from them:
// sign-in, agent pages, organisation lookup and the custom field write.
// Start: dotnet run --project stubs/KaseyaStub -- <data file> <loopback url, such as http://127.0.0.1:5080/>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

var data = JsonNode.Parse(File.ReadAllText(args[0]));
string user = (string)data["User"], password = (string)data["Password"];
var orgs = data["Orgs"].AsArray().ToDictionary(o => (string)o["OrgId"]);
var agents = data["Agents"].AsArray().ToList();
var tokens = new HashSet<string>();
var customFields = new Dictionary<string, string>();

var url = new Uri(args[1]);
if (!url.IsLoopback) { Console.Error.WriteLine("the stand-in listens on a loopback address only"); return 1; }
var listener = new HttpListener();
listener.Prefixes.Add(url.GetLeftPart(UriPartial.Authority) + "/");
listener.Start();
Console.WriteLine("Kaseya VSA stand-in listening on " + url);

while (true)
{
    var context = listener.GetContext();
    var (status, answer) = Answer(context.Request);
    byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString());
    context.Response.StatusCode = status;
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(body);
    context.Response.Close();
}

(int, JsonNode) Answer(HttpListenerRequest request)
{
    string[] path = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
    string route = string.Join("/", path.Take(4));
    string authorization = request.Headers["Authorization"] ?? "";

    if (request.HttpMethod == "GET" && route == "api/v1.0/auth")
    {
        return SignIn(authorization);
    }
    if (!authorization.StartsWith("Bearer ") || !tokens.Contains(authorization.Substring(7)))
    {
        return Fail(401, "Unauthorized");
    }
    if (request.HttpMethod == "GET" && route == "api/v1.0/assetmgmt/agents" && path.Length == 4)
    {
        int skip = int.Parse(request.QueryString["$skip"] ?? "0");
        int top = int.Parse(request.QueryString["$top"] ?? "100");
        string orderBy = request.QueryString["$orderby"];
        var ordered = orderBy == null ? agents : agents.OrderBy(a => (string)a[orderBy], StringComparer.Ordinal).ToList();
        var page = new JsonArray(ordered.Skip(skip).Take(top).Select(a => a.DeepClone()).ToArray());
        return Ok(page, agents.Count);
    }
    if (request.HttpMethod == "GET" && route == "api/v1.0/system/orgs" && path.Length == 5)
    {
        if (!orgs.TryGetValue(path[4], out var org)) return Fail(404, "Not Found");
        return Ok(new JsonObject { ["OrgId"] = (string)org["OrgId"], ["OrgName"] = (string)org["OrgName"], ["OrgRef"] = (string)org["OrgRef"] });
    }
    if (request.HttpMethod == "PUT" && route == "api/v1.0/assetmgmt/assets" && path.Length == 7 && path[5] == "customfields")
    {
        if (!agents.Any(a => (string)a["AgentId"] == path[4])) return Fail(404, "Not Found");
        var fields = JsonNode.Parse(new StreamReader(request.InputStream).ReadToEnd()).AsArray();
        string value = (string)fields.First(f => (string)f["key"] == "FieldValue")["value"];
        customFields[path[4] + "/" + path[6]] = value;
        Console.WriteLine("agent " + path[4] + ": " + path[6] + " = " + value);
        return Ok(true);
    }
    return Fail(404, "Not Found");
}

// Basic user=…,pass2=…,pass1=…,rpass2=…,rpass1=…,rand2=…; pass2 = SHA-256(SHA-256(password + user) + rand2)
(int, JsonNode) SignIn(string authorization)
{
    try
    {
        string decoded = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring("Basic ".Length)));
        var parts = decoded.Split(',').Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p[1]);
        string expected = Sha256Hex(Sha256Hex(password + user) + parts["rand2"]);
        if (parts["user"] == user && parts["pass2"] == expected)
        {
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            tokens.Add(token);
            return Ok(new JsonObject { ["Token"] = token, ["UserName"] = user });
        }
    }
    catch (Exception) { }
    return Fail(400, "Bad Request");
}

static string Sha256Hex(string value) => Convert.ToHexString(SHA256.HashData(Encoding.ASCII.GetBytes(value))).ToLowerInvariant();

static (int, JsonNode) Ok(JsonNode result, int? totalRecords = null)
{
    var answer = new JsonObject();
    if (totalRecords != null) answer["TotalRecords"] = totalRecords;
    answer["Result"] = result;
    answer["ResponseCode"] = 0;
    answer["Status"] = "OK";
    return (200, answer);
}

static (int, JsonNode) Fail(int status, string text) =>
    (status, new JsonObject { ["ResponseCode"] = status, ["Status"] = text, ["Error"] = text });
