// Stand-in for the servers the app talks to (the company API, its token endpoint and the ANTT API), which
// can't be had here. A minimal API on 127.0.0.1 that answers from its data files (data/*.json) and from what
// the app posts, kept in memory. Each module's routes are in a class named *Endpoints with a static
// Map(WebApplication, ServerState).
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json.Nodes;

namespace Dalnolia.Server;

public static class Program
{
    public static void Main(string[] args)
    {
        var url = Environment.GetEnvironmentVariable("DALNOLIA_SERVER_URL") ?? "http://127.0.0.1:5080";
        var dataDir = Environment.GetEnvironmentVariable("DALNOLIA_SERVER_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data");
        var app = Create(url, dataDir);
        Console.WriteLine($"Server listening on {url}, data from {dataDir}");
        app.Run();
    }

    /// <summary>Builds the server on the given address; tests start it in their own process.</summary>
    public static WebApplication Create(string url, string dataDir)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        var state = new ServerState(url.TrimEnd('/'), dataDir);
        builder.Services.AddSingleton(state);
        var app = builder.Build();
        foreach (var type in typeof(Program).Assembly.GetTypes().Where(t => t.Name.EndsWith("Endpoints")))
            type.GetMethod("Map", BindingFlags.Public | BindingFlags.Static)?.Invoke(null, new object[] { app, state });
        return app;
    }
}

/// <summary>The server's data files and what has been posted to it.</summary>
public class ServerState
{
    private readonly string _dataDir;
    private readonly ConcurrentDictionary<string, JsonNode> _data = new();

    public ServerState(string baseUrl, string dataDir)
    {
        BaseUrl = baseUrl;
        _dataDir = dataDir;
    }

    /// <summary>This server's own address, for the addresses the configuration hands out.</summary>
    public string BaseUrl { get; }

    /// <summary>What the app posted, by kind, in arrival order.</summary>
    public ConcurrentDictionary<string, List<JsonNode>> Posted { get; } = new();

    /// <summary>The content of data/{name}.json.</summary>
    public JsonNode Data(string name) =>
        _data.GetOrAdd(name, n => JsonNode.Parse(File.ReadAllText(Path.Combine(_dataDir, n + ".json"))));

    public void Post(string kind, JsonNode body)
    {
        var list = Posted.GetOrAdd(kind, _ => new List<JsonNode>());
        lock (list)
            list.Add(body);
    }

    public List<JsonNode> PostedOf(string kind)
    {
        var list = Posted.GetOrAdd(kind, _ => new List<JsonNode>());
        lock (list)
            return list.ToList();
    }
}
