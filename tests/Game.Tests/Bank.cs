using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>Test helpers: the server stand-in's question bank as stored rows, and a fresh data folder.</summary>
static class Bank
{
    public static string Root
    {
        get
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Game.slnx"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }
    }

    public static string Data => Path.Combine(Root, "stubs", "GameServer", "data");

    /// <summary>Every question of the bank as LocalDataService stores it, sizes measured from the files.</summary>
    public static List<Question> Questions()
    {
        var files = Directory.GetFiles(Path.Combine(Data, "resources"), "*", SearchOption.AllDirectories)
            .ToDictionary(f => Path.GetFileNameWithoutExtension(f), f => new FileInfo(f).Length);
        return XDocument.Load(Path.Combine(Data, "questions.xml")).Root.Elements("Q").Select(q =>
        {
            var xml = q.Element("Question");
            var names = xml.DescendantsAndSelf().Attributes().Select(a => a.Value).Where(files.ContainsKey).Distinct();
            return new Question
            {
                QID = (int)q.Attribute("QID"), ZID = (int)q.Attribute("Zone"), DID = (int)q.Attribute("District"),
                Arrange = (int)q.Attribute("Arrange"), OriginalID = (string)xml.Attribute("QID"), XML = xml.ToString(),
                ResourcesSize = new XElement("ResourcesSize", names.Select(n => new XElement("File", new XAttribute("name", n), new XAttribute("size", files[n])))).ToString(),
            };
        }).ToList();
    }

    static GameServer.Server s_Server;

    /// <summary>The server stand-in, started once on a free port; each use points the game's address settings at it
    /// (an offline Player points them elsewhere).</summary>
    public static GameServer.Server Server
    {
        get
        {
            if (s_Server == null)
            {
                s_Server = new GameServer.Server(Data, GameServer.Server.FreePort()) { Log = TextWriter.Null };
                s_Server.Start();
            }
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", s_Server.BaseUrl);
            Environment.SetEnvironmentVariable("GAME_RESOURCES_URL", s_Server.BaseUrl + "CleverKidResources/");
            return s_Server;
        }
    }

    /// <summary>Runs a coroutine to its end on this thread, nested waits included.</summary>
    public static void Run(IEnumerator routine)
    {
        while (routine.MoveNext())
        {
            if (routine.Current is IEnumerator nested) Run(nested);
            else System.Threading.Thread.Sleep(1);
        }
    }

    /// <summary>Points the game at a data folder (a new empty one unless given) and opens its database there.</summary>
    public static string FreshData(string dir = null)
    {
        // A district download that an earlier test left running still writes to the database: let it end first.
        for (int i = 0; i < 600 && DataService.downloadQueue.Count > 0; i++) System.Threading.Thread.Sleep(50);
        System.Threading.Thread.Sleep(300);
        dir = dir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")) + "/";
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir.TrimEnd('/');
        LocalDataService.Initial();
        return dir;
    }
}
