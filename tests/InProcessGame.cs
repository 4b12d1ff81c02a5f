using System;
using System.Diagnostics;
using System.IO;
using Host;
using UnityEngine;

namespace Tests
{
    // Boots the game inside the test process (for the calls only code reaches), with its own save folder, past the
    // first story and straight to the world map.
    public sealed class InProcessGame : IDisposable
    {
        public readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "magnetism-" + Guid.NewGuid().ToString("N"));

        // missions: the day's missions as Easy Save writes them (count, then id and progress lines); debug: the debug
        // panels of the host's "debug" start.
        public InProcessGame(string missions = null, Action beforeBoot = null, bool debug = false)
        {
            Directory.CreateDirectory(SaveFolder);
            File.WriteAllText(Path.Combine(SaveFolder, "FIRST_STORY_KEY"), "FIRST_STORY_KEY\n");
            if (missions != null)
            {
                File.WriteAllText(Path.Combine(SaveFolder, "MissionArrKey"), missions);
                File.WriteAllText(Path.Combine(SaveFolder, "TIME_REFRESH_DAY_KEY"), "9999-12-31\n");
            }
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SaveFolder);
            EngineLoop.Reset();
            beforeBoot?.Invoke();
            BootScene.Create();
            if (debug)
            {
                BootScene.CreateDebugPanels();
            }
            // The scene manager outlives an earlier boot in this process: first leave its last scene.
            for (int i = 0; i < 400 && DalneLio.Magnetism.GameSceneManager.Instance.CurrentScene == DalneLio.Magnetism.GameScene.Menu; i++)
            {
                EngineLoop.Step();
            }
            Program.RunUntilMenu();
        }

        public void Run(float seconds) => EngineLoop.Run(seconds);

        // Host commands, as a player types them; returns what they print.
        public string Do(params string[] commands)
        {
            var output = new StringWriter();
            foreach (string command in commands)
            {
                Program.Run(command, output);
            }
            return output.ToString();
        }

        // Runs frames until done, for at most a few seconds of real time (network replies arrive in real time).
        public bool RunUntil(Func<bool> done)
        {
            for (var clock = Stopwatch.StartNew(); !done(); EngineLoop.Step())
            {
                if (clock.Elapsed.TotalSeconds > 10)
                {
                    return false;
                }
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", null);
            Directory.Delete(SaveFolder, true);
        }
    }
}
