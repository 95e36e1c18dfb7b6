// The start: does the host's part and no more. It brings up the stand-in world (one process that is
// server and local client, with a local player), loads the plug-in as the loader does, and runs frames.
using System;
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using UnityEngine;

Paths.ConfigPath = Path.Combine(AppContext.BaseDirectory, "BepInEx", "config");
GameWorld.Start();
foreach (var plugin in Chainloader.LoadPlugins(typeof(Warrior.Mod.Plugin).Assembly))
    System.Console.WriteLine($"Loaded {plugin.GetType().FullName}, enabled: {plugin.enabled}");
EngineLoop.Run(args.Length > 0 ? int.Parse(args[0]) : 300);
var bar = Hud.instance.transform.Find("hudroot/OathboundProgress");
if (bar != null)
    System.Console.WriteLine($"Progress bar: {bar.Find("ClassLevel").GetComponent<TMPro.TMP_Text>().text} | {bar.Find("Experience").GetComponent<TMPro.TMP_Text>().text}");
GameWorld.Stop();
