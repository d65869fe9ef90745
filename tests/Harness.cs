using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the host's scenes on a save folder of the test's own and drives them as a player would.</summary>
    public abstract class Harness : IDisposable
    {
        protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "grow-test-" + Guid.NewGuid().ToString("N"));
        protected Session session;

        protected string SaveFile => Path.Combine(dataPath, "rootsSaveDataV6");

        protected string Start(int scene = 0)
        {
            UnityEngine.Random.InitState(1);
            session = new Session(scene, dataPath);
            return session.TakeLog();
        }

        /// <summary>Runs the commands one by one and returns all they printed.</summary>
        protected string Run(params string[] commands)
        {
            string output = "";
            foreach (string c in commands) output += session.Run(c);
            return output;
        }

        protected static T Find<T>(string path) where T : Component
        {
            GameObject g = Engine.Find(path);
            Assert.True(g != null, "no object at " + path);
            return g.GetComponent<T>();
        }

        protected static bool Active(string path)
        {
            GameObject g = Engine.Find(path);
            return g != null && g.activeInHierarchy;
        }

        protected const string Watched = "{\"firstExperienceWatched\": true}";

        /// <summary>Writes the save file a launch will read.</summary>
        protected void Save(string json)
        {
            Directory.CreateDirectory(dataPath);
            File.WriteAllText(SaveFile, json);
        }

        /// <summary>Rows top (y=7) to bottom, 5 letters each, '.' for empty, as the level file's string.</summary>
        protected static string Level(params string[] rows)
        {
            string s = "";
            for (int x = 0; x < 5; x++)
                for (int y = 0; y < 8; y++) s += rows[7 - y][x] == '.' ? ' ' : rows[7 - y][x];
            return s;
        }

        /// <summary>Plays a level string from the start tile, as the editor's Load button does.</summary>
        protected void Play(params string[] rows)
        {
            bool first = growtoward.currentPlayer == null;
            Find<UnityEngine.UI.InputField>("Canvas/EditorPanel/LevelInput").text = Level(rows);
            MapLoader.CurrentMapLoader.LoadCustomLevel();
            Run(first ? "wait 3.5" : "wait 1");
        }

        /// <summary>The board as show prints it, rows joined by '/'.</summary>
        protected string Board()
        {
            string rows = "";
            foreach (string line in Run("show Board").Split('\n'))
                if (line.StartsWith("  | ")) rows += (rows.Length > 0 ? "/" : "") + line.Substring(4);
            return rows;
        }

        /// <summary>A key press, then time for the move to end.</summary>
        protected string Move(params string[] keys)
        {
            string output = "";
            foreach (string k in keys) output += Run("key " + k, "wait 2");
            return output;
        }

        public void Dispose()
        {
            Assert.Empty(Engine.Errors);
            if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
        }
    }
}
