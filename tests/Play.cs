/*
 * One player's run for a test: fresh data folders, the engine and the game's statics reset, the
 * host started on a scene; commands go through the host as in a script.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior (DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
	public readonly string Data;
	readonly StringWriter output = new StringWriter ();
	public readonly Host Host;

	/// <param name="data">a folder shared with another run (the same phone, or the same server)</param>
	public Play (string scene = "MenuScene", string fbUser = null, string data = null, Action before = null)
	{
		Data = data ?? Directory.CreateTempSubdirectory ("play").FullName;
		Environment.SetEnvironmentVariable ("PERSISTENT_DATA_PATH", Data);
		Environment.SetEnvironmentVariable ("STUBS_DATA", Data);
		Environment.SetEnvironmentVariable ("FB_USER", fbUser);
		Environment.SetEnvironmentVariable ("STUBS_OFFLINE", null);
		EngineHost.Reset ();
		foreach (Type t in typeof (GameManager).Assembly.GetTypes ().Concat (typeof (Stubs.GameServer).Assembly.GetTypes ()))
		{
			ResetStatics (t);
		}
		before?.Invoke ();
		Host = new Host (output);
		Host.Start (scene);
	}

	/// <summary>Sets a type's statics back to what a new process has: defaults, then its initializer.</summary>
	static void ResetStatics (Type t)
	{
		if (t.ContainsGenericParameters || t.Namespace == "UnityEngine" || t.Namespace?.StartsWith ("UnityEngine.") == true)
		{
			return;
		}
		foreach (FieldInfo f in t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		{
			if (!f.IsLiteral && !f.IsInitOnly)
			{
				f.SetValue (null, f.FieldType.IsValueType ? Activator.CreateInstance (f.FieldType) : null);
			}
		}
		if (t.TypeInitializer != null)
		{
			// Reflection will not run an initializer twice; a call through its pointer does.
			unsafe
			{
				((delegate*<void>)t.TypeInitializer.MethodHandle.GetFunctionPointer ()) ();
			}
		}
	}

	/// <summary>Runs script lines through the host and answers what they printed.</summary>
	public string Run (params string[] lines)
	{
		int start = output.GetStringBuilder ().Length;
		foreach (string line in lines)
		{
			Host.Execute (line);
		}
		return output.ToString ().Substring (start);
	}

	/// <summary>What the game logs to stderr (sounds, haptics, analytics, ads, exceptions) while run runs.</summary>
	public static string Logged (Action run)
	{
		TextWriter was = Console.Error;
		StringWriter log = new StringWriter ();
		Console.SetError (log);
		try
		{
			run ();
		}
		finally
		{
			Console.SetError (was);
		}
		return log.ToString ();
	}

	public static T Find<T> () where T : Component
	{
		return EngineHost.AllObjects ().Where (o => o.activeInHierarchy).Select (o => o.GetComponent<T> ()).FirstOrDefault (c => c != null);
	}

	/// <summary>The text of the first active Text named name.</summary>
	public static string Text (string name)
	{
		return EngineHost.AllObjects ().Where (o => o.activeInHierarchy && o.name == name).Select (o => o.GetComponent<Text> ()).First (t => t != null).text;
	}

	public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name;

	public void Dispose ()
	{
		EngineHost.Reset ();
	}
}
