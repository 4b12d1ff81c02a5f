/*
 * Starts one bundle server on a free loopback port and exports its URL as MAGNETISM_ASSET_URL
 * before any test runs. It then checks loading in two ways: through the host's debug button and
 * its output, and in process through AssetLoadManager, stepping the engine loop until both load
 * callbacks have fired.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DalneLio.Magnetism;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BundleTests
    {
        // One bundle server for the whole test run; the game reads its address once per process.
        private static readonly string Url = StartServer();

        private static string StartServer()
        {
            // Binding port 0 lets the OS choose a free port, which is then freed for the server to
            // take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BundleServer.Start(port);
            string url = "http://127.0.0.1:" + port + "/UnityFiles/iOS/";
            Environment.SetEnvironmentVariable("MAGNETISM_ASSET_URL", url);
            return url;
        }

        [Fact]
        public void TheDebugButtonLoadsTheSixTestBundles()
        {
            // Reading Url forces the static initializer, so the server and the environment
            // variable are set up before the host or the manager reads them.
            Assert.NotNull(Url);
            using (var run = new HostRun())
            {
                // The host is a child process and gets a copy of this process's environment,
                // including the bundle URL.
                string screen = run.Play("wait 1", "click lllllloadalllllll", "wait 3", "screen");
                Assert.Contains("[gui] load percent:6/6", screen);
                Assert.DoesNotContain("DJAssetManager", run.Errors);
            }
        }

        [Fact]
        public void LoadObjectHandsOnABundledPrefabAndReleaseUnloadsIt()
        {
            Assert.NotNull(Url);
            AssetLoadManager manager = new GameObject("AssetLoadManager").AddComponent<AssetLoadManager>();
            GameObject bar = null;
            GameObject missing = null;
            bool missingDone = false;
            manager.LoadObject<GameObject>("newprefabs/seciton3.prefab", "ThreeIronBar", pref => bar = pref);
            // This bundle is not on the server, so its callback should still run, with null, after
            // a 404.
            manager.LoadObject<GameObject>("newprefabs/section9.prefab", "SpecialSection900", pref => { missing = pref; missingDone = true; });
            TextWriter console = Console.Error;
            var log = new StringWriter();
            // Standard error is captured so the test can check the load-failure message.
            Console.SetError(log);
            try
            {
                // The loop runs at most 400 steps and stops early once the prefab has arrived and
                // the missing load has finished.
                for (int i = 0; i < 400 && (bar == null || !missingDone); i++)
                {
                    EngineLoop.Step();
                }
            }
            finally
            {
                Console.SetError(console);
            }

            Assert.Equal("ThreeIronBar", bar.name);
            Assert.True(missingDone);
            Assert.Null(missing);
            Assert.Contains("DJAssetManager: can't load bundle " + Url + "newprefabs/section9.prefab: 404 Not Found", log.ToString());
            Assert.Contains("newprefabs/common", manager.GetAllBundleCacheKey());

            manager.GetAllBundleCacheWithDic()["newprefabs/seciton3.prefab"].Release(true);
            EngineLoop.Step();
            Assert.DoesNotContain("newprefabs/seciton3.prefab", manager.GetAllBundleCacheKey());
            // The prefab is compared with == so that the engine's destroyed-object equality
            // applies.
            Assert.True(bar == null);
            UnityEngine.Object.Destroy(manager.gameObject);
            EngineLoop.Step();
        }
    }
}
