// Test helper: boots the game as the host example does (Init in the first scene), runs frames, and quits
// it at the end. The engine is made of singletons that a real quit clears with the process; between tests
// the harness clears them instead, and every boot gets PlayerPrefs in a fresh temporary folder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using EvbeNia;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Harness : IDisposable
{
	public const string FirstScene = "PreTitleAnimationScene";

	public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "evbenia-test-" + Guid.NewGuid().ToString("N"));

	/// <summary>Boots the engine through Init, with whatever the test adds to the scenes first.</summary>
	public void Boot(Action<Harness> scenes = null)
	{
		ClearSingletons();
		PlayerLoop.Reset(DataFolder);
		PlayerLoop.SceneContents.Clear();
		PlayerLoop.SceneContents[FirstScene] = () => new GameObject("Init").AddComponent<Init>();
		PlayerLoop.SceneContents["PersistentMusicScene"] = () => new GameObject("PersistentMusicGameObject");
		if (scenes != null) scenes(this);
		PlayerLoop.LoadFirstScene(FirstScene);
	}

	/// <summary>Boots and runs until the persistent FSM is initialised.</summary>
	public void BootToIdle(Action<Harness> scenes = null)
	{
		Boot(scenes);
		RunUntil(() => LgCore.CorePersistentFsm != null && LgCore.CorePersistentFsm.IsInitialized());
	}

	public void Frames(int count)
	{
		for (int i = 0; i < count && !PlayerLoop.HasQuit; i++) PlayerLoop.Frame();
	}

	/// <summary>Runs frames until the condition holds; fails the test after maxFrames.</summary>
	public void RunUntil(Func<bool> condition, int maxFrames = 3000)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition()) return;
			PlayerLoop.Frame();
		}
		Assert.True(condition(), "condition not reached after " + maxFrames + " frames (scene " + Application.loadedLevelName + ")");
	}

	/// <summary>Quits the game as the device would and boots it again on the same saved data.</summary>
	public void Restart(Action<Harness> scenes = null)
	{
		Quit();
		BootToIdle(scenes);
	}

	public void Quit()
	{
		if (!PlayerLoop.HasQuit) Application.Quit();
		ClearSingletons();
	}

	public void Dispose()
	{
		Quit();
		try { Directory.Delete(DataFolder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
	}

	/// <summary>What a new process would start with: no core, no singletons, no crash.</summary>
	static void ClearSingletons()
	{
		foreach (Type t in typeof(LgCore).Assembly.GetTypes())
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (f.IsLiteral || f.IsInitOnly || f.FieldType.IsValueType) continue;
				if (f.Name.IndexOf("onlyInstance", StringComparison.OrdinalIgnoreCase) >= 0 || f.Name == "singletonPersistentFsm" || f.Name == "CrashException")
					f.SetValue(null, null);
			}
		}
		typeof(LgCore).GetField("PersistentFsmName", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, string.Empty);
	}
}
