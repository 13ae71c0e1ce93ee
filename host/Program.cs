// The example that plays Unity's part: it puts the start object into the first scene and runs frames
// until the program quits or the frame count given on the command line is reached.
// Usage: dotnet run --project host [-- FRAMES] [dm]   (dm: the Dm product's loader instead of Init)
using System;
using System.Collections;
using System.Reflection;
using EvbeNia;
using UnityEngine;

static class Program
{
	static void Main(string[] args)
	{
		int frames = 600;
		bool dm = false;
		foreach (string arg in args)
		{
			int n;
			if (int.TryParse(arg, out n)) frames = n;
			else if (arg == "dm") dm = true;
		}

		// Scenes are not written: the first scene holds the start object; the persistent music scene holds
		// the object the persistent FSM keeps, blank.
		string firstScene = dm ? "SplashScreen" : "PreTitleAnimationScene";
		PlayerLoop.SceneContents[firstScene] = () =>
		{
			if (dm) new GameObject("DmCoreLoader").AddComponent<DmCoreLoader>();
			else new GameObject("Init").AddComponent<Init>();
		};
		PlayerLoop.SceneContents["PersistentMusicScene"] = () => new GameObject("PersistentMusicGameObject");

		PlayerLoop.LoadFirstScene(firstScene);
		int ran = PlayerLoop.Run(frames);
		if (LgCore.onlyInstance != null)
		{
			ArrayList managers = (ArrayList)typeof(LgCore).GetField("ManagerList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LgCore.onlyInstance);
			foreach (LgManager manager in managers) Console.WriteLine("Manager: " + manager.GetName());
			Console.WriteLine("Persistent FSM: " + LgCore.CorePersistentFsm.GetName() + " in " + LgCore.CorePersistentFsm.GetCurrentStateName() +
				", initialized: " + LgCore.CorePersistentFsm.IsInitialized());
		}
		if (!PlayerLoop.HasQuit) Application.Quit();
		Console.WriteLine("Ran " + ran + " frames; scene " + Application.loadedLevelName);
	}
}
