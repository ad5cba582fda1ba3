using System;
using System.IO;
using System.Linq;
using CleverKid;
using UnityEngine;
using Xunit.Sdk;

/// <summary>Test helper: a Player session on a fresh data folder against the server stand-in, driven by typed commands.</summary>
sealed class Play
{
    public readonly Player.Host Host;
    public readonly StringWriter Log = new StringWriter();
    readonly TextWriter writer;
    public readonly string Data;

    /// <param name="seed">Runs on the data folder before the game starts (the database is open there).</param>
    public Play(bool offline = false, Action seed = null, string data = null, Vector2? screen = null)
    {
        _ = Bank.Server;
        // A new run of the program: the game's static state starts over.
        typeof(Shared).TypeInitializer.Invoke(null, null);
        typeof(LogSystem).TypeInitializer.Invoke(null, null);
        ParentSceneManager.IsLogined = false;
        Data = Bank.FreshData(data);
        seed?.Invoke();
        writer = TextWriter.Synchronized(Log);
        Host = new Player.Host(Data, offline, writer, realTime: false, screen);
    }

    /// <summary>A stored, signed-in account (the seeded parent of the server stand-in).</summary>
    public static void SignedIn() => LocalDataService.AddUser(new UserAccount { UPID = 1, UCID = 1, TellNumber = "09121234567", ChildName = "سارا", FirstTime = false });

    /// <summary>What the game has printed so far; read under the lock its worker threads write with.</summary>
    public string Printed { get { lock (writer) return Log.ToString(); } }

    public string Do(string command) => Host.Command(command);
    public string Show(string path = null) => Host.Show(path);
    public string Scene => Engine.CurrentScene;

    /// <summary>Whether the object at the path is on the screen with this text in its line of show.</summary>
    public bool Sees(string path, string text = "")
    {
        try
        {
            return Player.Host.Find(path).activeInHierarchy && Host.Show(path).Split('\n')[0].Contains(text);
        }
        catch (ArgumentException) { return false; }
    }

    /// <summary>Lets the game run until the condition holds; fails with the screen after seconds of game time.</summary>
    public void Until(Func<bool> condition, float seconds = 60)
    {
        for (int i = 0; i < seconds * 60; i++)
        {
            if (condition()) return;
            Host.Frame();
        }
        throw new XunitException("timed out; screen:\n" + Show() + "\nlog:\n" + Printed);
    }
}
