// Stand-in for the game's high-score server, on this machine's loopback: keeps posted entries in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

public class HighscoreServer : IDisposable
{
    readonly HttpListener listener = new();
    readonly List<(string name, double score, string id)> entries = new();

    public HighscoreServer(int port)
    {
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Task.Run(Serve);
    }

    // A form POST with name, score and id stores an entry; any other request gets them all, best first.
    async Task Serve()
    {
        while (true)
        {
            var context = await listener.GetContextAsync();
            var answer = "";
            if (context.Request.HttpMethod == "POST")
            {
                var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
                double.TryParse(form["score"], out var score);
                entries.Add((form["name"], score, form["id"]));
            }
            else
            {
                answer = string.Concat(entries.OrderByDescending(e => e.score).Select(e => $"{e.name};{e.score}%"));
            }
            context.Response.Close(Encoding.UTF8.GetBytes(answer), false);
        }
    }

    public void Dispose() => listener.Close();
}
