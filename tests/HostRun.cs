using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Starts the game as a player would: the host program, fed commands on standard input, with its own save folder.
    public sealed class HostRun : IDisposable
    {
        public readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "magnetism-" + Guid.NewGuid().ToString("N"));

        // Environment settings for the host process (stand-in switches, server addresses).
        public readonly System.Collections.Generic.Dictionary<string, string> Settings = new System.Collections.Generic.Dictionary<string, string>();

        public string Errors { get; private set; }

        // Arguments to the host, such as "editor" for the level editor's test scene.
        public string Arguments = "";

        public string Play(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "host.dll") + " " + Arguments)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            start.Environment["PERSISTENT_DATA_PATH"] = SaveFolder;
            foreach (var setting in Settings)
            {
                start.Environment[setting.Key] = setting.Value;
            }
            using (Process host = Process.Start(start))
            {
                var errors = host.StandardError.ReadToEndAsync();
                foreach (string command in commands)
                {
                    host.StandardInput.WriteLine(command);
                }
                host.StandardInput.Close();
                string output = host.StandardOutput.ReadToEnd();
                Assert.True(host.WaitForExit(120000), "the host did not stop");
                Errors = errors.Result;
                return output;
            }
        }

        // PlayerData.bytes in a save folder, as PlayerModel's ES2 type writes it; every listed day section has 3 stars.
        public static void SavePlayer(string folder, int money, int health, int newMap, int newDay, int newNight, params int[] dayStars)
        {
            var lines = new[] { money, dayStars.Length * 3, health, 1, newMap, newDay, newNight, 0, dayStars.Length }
                .Select(n => n.ToString()).ToList();
            lines.AddRange(dayStars.SelectMany(id => new[] { id.ToString(), "3" }));
            lines.AddRange(new[] { "0", "0", "0", "100", "200", "300", "false", "false" });
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, "PlayerData.bytes"), lines);
        }

        public void Dispose()
        {
            if (Directory.Exists(SaveFolder))
            {
                Directory.Delete(SaveFolder, true);
            }
        }
    }
}
