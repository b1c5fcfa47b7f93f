using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Starts the game from the start (example/) in a fresh data folder and drives it by typed commands.
    public abstract class Play : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "otd-tests-" + Guid.NewGuid().ToString("N"));

        protected Play()
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        }

        // Boots at Preload, moving on to scene, and lets the scene start.
        protected void Start(string scene, int frames = 5)
        {
            Global.currentMode = GameMode.Default; // a static a new process starts without
            Session.Boot(scene);
            Do("frames " + frames);
        }

        // Runs typed commands; any error the game logs fails the test.
        protected string Do(params string[] lines)
        {
            string output = "";
            foreach (string line in lines)
            {
                output += Session.Execute(line);
                Assert.Empty(EngineHost.Errors);
            }
            return output;
        }

        public void Dispose()
        {
            EngineHost.Reset();
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", null);
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
