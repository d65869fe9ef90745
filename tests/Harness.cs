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

        public void Dispose()
        {
            Assert.Empty(Engine.Errors);
            if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
        }
    }
}
