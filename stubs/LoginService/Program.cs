// Stand-in for the sign-in service that LoginWindow posts to; it is not that service. It serves
// the accounts in accounts.json beside it, on the prefix given as its argument
// (default http://localhost:8080/), so that sign-in and the jobs after it can be tried locally.
// Request: {cmd, req, dt (ID), pw (password), lt (0 account, 1 Google, 2 Facebook)}.
// Answer: {"error":0,"home":[...]} with the account's homes, else {"error":1}.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

string prefix = args.Length > 0 ? args[0] : "http://localhost:8080/";
JsonArray accounts = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "accounts.json"))).AsArray();

HttpListener listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine("Login service stand-in listening on " + prefix);

while (true)
{
    HttpListenerContext context = listener.GetContext();
    string answer = "{\"error\":1}";
    try
    {
        using StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
        JsonNode request = JsonNode.Parse(reader.ReadToEnd());
        string id = request["dt"].GetValue<string>();
        string password = request["pw"].GetValue<string>();
        int loginType = request["lt"].GetValue<int>();
        JsonNode account = accounts.FirstOrDefault(a => a["id"].GetValue<string>() == id);
        // Google and Facebook stand in for those providers: a known ID is enough.
        bool signedIn = account != null
            && (loginType == 1 || loginType == 2 || (loginType == 0 && account["password"].GetValue<string>() == password));
        if (signedIn)
        {
            answer = new JsonObject { ["error"] = 0, ["home"] = account["home"].DeepClone() }.ToJsonString();
        }
    }
    catch (Exception e)
    {
        // A body that is not the sign-in JSON is refused like a wrong password.
        Console.WriteLine(e.Message);
    }

    byte[] body = Encoding.UTF8.GetBytes(answer);
    context.Response.ContentType = "application/json; charset=utf-8";
    context.Response.OutputStream.Write(body, 0, body.Length);
    context.Response.Close();
}
