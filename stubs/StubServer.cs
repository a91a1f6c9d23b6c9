// Stub server standing in, on this machine, for the music storage host, the image shrink service and
// the app's backend. An HttpListener on a free port with an http://+:port/ prefix, so that as the HTTP
// proxy it also answers the URLs the code names on other hosts.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

public sealed class StubServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();

    /// <summary>Serves a copy of dataFolder, in Root: GET serves its files; PUT and POST store what they get there.</summary>
    public StubServer(string dataFolder)
    {
        Root = Path.Combine(Path.GetTempPath(), "stub-server-" + Guid.NewGuid().ToString("N"));
        foreach (string file in Directory.GetFiles(dataFolder, "*", SearchOption.AllDirectories))
        {
            Store(Path.GetRelativePath(dataFolder, file), File.ReadAllBytes(file));
        }
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add("http://+:" + port + "/");
        listener.Start();
        Url = "http://127.0.0.1:" + port + "/";
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public string Url { get; }
    public string Root { get; }
    public string LastMethod { get; private set; }
    public NameValueCollection LastHeaders { get; private set; }

    void Serve()
    {
        while (listener.IsListening)
        {
            try
            {
                Answer(listener.GetContext());
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return;
            }
        }
    }

    void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        MemoryStream body = new MemoryStream();
        request.InputStream.CopyTo(body);
        byte[] answer = Encoding.UTF8.GetBytes("ok");
        if (request.HttpMethod == "PUT")
        {
            // The shrink service: stores the body and answers with its own URL of it.
            string name = "output/" + Guid.NewGuid().ToString("N");
            Store(name, body.ToArray());
            answer = Encoding.UTF8.GetBytes("{\"output\":{\"url\":\"" + Url + name + "\",\"size\":" + body.Length + "},\"input\":{\"size\":" + body.Length + "}}");
        }
        else if (request.HttpMethod == "POST")
        {
            // The backend's upload: stores the form's _jsonfile under its templateName.
            NameValueCollection form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body.ToArray()));
            Store("uploads/" + form["templateName"] + ".json", Encoding.UTF8.GetBytes(form["_jsonfile"] ?? ""));
        }
        else
        {
            string file = Path.Combine(Root, request.Url.AbsolutePath.TrimStart('/'));
            answer = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
            context.Response.StatusCode = File.Exists(file) ? 200 : 404;
        }
        LastMethod = request.HttpMethod;
        LastHeaders = request.Headers;
        context.Response.OutputStream.Write(answer);
        context.Response.Close();
    }

    void Store(string name, byte[] data)
    {
        string file = Path.Combine(Root, name);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, data);
    }

    public void Dispose()
    {
        listener.Close();
        Directory.Delete(Root, true);
    }
}
