// Test helper: boots the game as the host example does (Init in the first scene), runs frames, and quits
// it at the end. The engine is made of singletons that a real quit clears with the process; between tests
// the harness clears them instead, and every boot gets PlayerPrefs in a fresh temporary folder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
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
		ResetToNewProcess();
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
		ResetToNewProcess();
	}

	public void Dispose()
	{
		Quit();
		try { Directory.Delete(DataFolder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
	}

	static unsafe void RunInitializer(ConstructorInfo initializer)
	{
		RuntimeHelpers.PrepareMethod(initializer.MethodHandle);
		((delegate*<void>)initializer.MethodHandle.GetFunctionPointer())();
	}

	/// <summary>What a new process would start with: every static of the game at its initial value (no core,
	/// no singletons, no crash), and the plugin stand-ins with nothing open.</summary>
	static void ResetToNewProcess()
	{
		Type[] types = typeof(LgCore).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToArray();
		foreach (Type t in types)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			}
		}
		// Static initializers run again (reflection would not re-run a type initializer that already ran).
		foreach (Type t in types)
		{
			if (t.TypeInitializer != null) RunInitializer(t.TypeInitializer);
		}
		// The plugin stand-ins forget their dialogs, purchases and subscribers, as a new process would.
		foreach (Type t in typeof(PlayerLoop).Assembly.GetTypes())
		{
			MethodInfo reset = t.GetMethod("TestReset", BindingFlags.Static | BindingFlags.Public, null, Type.EmptyTypes, null);
			if (reset != null) reset.Invoke(null, null);
		}
	}
}
