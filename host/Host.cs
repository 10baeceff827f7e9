/*
 * Reads the host's commands (press, click, tap, drag, wait, load, show, #) and drives the engine
 * stand-in: one frame after each command, results on the given writer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Host
{
	/// <summary>
	/// Wait advances a clock by this much per frame, so Wait(0.5f) runs about 30 frames, with the
	/// exact count left to float rounding.
	/// </summary>
	const float FrameTime = 1f / 60f;
	readonly TextWriter output;

	public Host (TextWriter output)
	{
		this.output = output;
	}

	/// <summary>Boots the app and loads the scene of a first `load` line, or MenuScene.</summary>
	public void Run (TextReader input)
	{
		string line = input.ReadLine ();
		string first = "MenuScene";
		// Only the first line can choose the starting scene; empty input still boots MenuScene and
		// then ends.
		if (line != null && line.Trim ().StartsWith ("load "))
		{
			first = line.Trim ().Substring (5).Trim ();
			// The load line is used up here, so the loop below does not load the same scene a
			// second time.
			line = input.ReadLine ();
		}
		Start (first);
		for (; line != null; line = input.ReadLine ())
		{
			Execute (line);
		}
	}

	public void Start (string scene)
	{
		Scenes.Boot ();
		SceneManager.LoadScene (scene);
		EngineHost.Frame ();
		EngineHost.Frame ();
	}

	public void Execute (string line)
	{
		line = line.Trim ();
		if (line.Length == 0 || line.StartsWith ("#"))
		{
			return;
		}
		// Runs of spaces or tabs count as one break, so "click  Play  1" gives click, Play and 1.
		string[] words = line.Split (new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		string[] args = words.Skip (1).ToArray ();
		try
		{
			// A missing argument throws from the array index and is reported by the catch below
			// like any other failure.
			switch (words [0])
			{
			case "press": Press (args [0], args.Skip (1).ToArray ()); break;
			case "click": Click (args [0], args.Length > 1 ? int.Parse (args [1]) : 0); break;
			case "tap": Tap (F (args [0]), F (args [1])); break;
			case "drag": Drag (F (args [0]), F (args [1]), F (args [2]), F (args [3])); break;
			// wait, show and unknown commands return early: wait runs its own frames, and show and
			// an unknown word advance nothing.
			case "wait": Wait (F (args [0])); return;
			case "load": SceneManager.LoadScene (args [0]); EngineHost.Frame (); break;
			case "show": Show (args.Length > 0 ? args [0] : string.Empty); return;
			default: output.WriteLine ("unknown command: " + words [0]); return;
			}
		}
		catch (Exception e)
		{
			// Press calls through MethodInfo.Invoke, which wraps the called method's exception, so
			// the inner one is printed for its message.
			output.WriteLine ("error: " + (e.InnerException ?? e).Message);
		}
		// One frame follows each press, click, tap, drag or load, failed ones included, so load
		// gets two.
		EngineHost.Frame ();
	}

	static float F (string s)
	{
		return float.Parse (s, CultureInfo.InvariantCulture);
	}

	static IEnumerable<GameObject> Active ()
	{
		return EngineHost.AllObjects ().Where (o => o != null && o.activeInHierarchy);
	}

	void Press (string target, string[] args)
	{
		int dot = target.LastIndexOf ('.');
		// The type is everything before the last dot, looked up in GameManager's assembly: "A.B.C"
		// gives type A.B and method C, and a target with no dot throws on Substring(0, -1).
		Type type = typeof (GameManager).Assembly.GetType (target.Substring (0, dot), true);
		Component comp = Active ().Select (o => o.GetComponent (type)).FirstOrDefault (c => c != null);
		if (comp == null)
		{
			output.WriteLine ("no active " + type.Name);
			return;
		}
		// Overloads are told apart only by name and argument count; the first listed wins, and
		// First throws when none fits.
		MethodInfo method = type.GetMethods ().First (m => m.Name == target.Substring (dot + 1) && m.GetParameters ().Length == args.Length);
		object[] values = method.GetParameters ().Select ((p, i) => Convert.ChangeType (args [i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray ();
		method.Invoke (comp, values);
	}

	void Click (string name, int n)
	{
		// ElementAtOrDefault gives null when n is past the last match, and the check below reports
		// that.
		Button button = Active ().Where (o => o.name == name).Select (o => o.GetComponent<Button> ()).Where (b => b != null).ElementAtOrDefault (n);
		if (button == null)
		{
			output.WriteLine ("no button " + name);
			return;
		}
		button.onClick.Invoke ();
	}

	void Tap (float x, float y)
	{
		EngineHost.SetMouse (new Vector3 (x, y, 0), true);
		EngineHost.Frame ();
		EngineHost.SetMouse (new Vector3 (x, y, 0), false);
	}

	void Drag (float x1, float y1, float x2, float y2)
	{
		const int steps = 10;
		// Eleven held positions, both ends included: from (0, 0) to (100, 0) gives x = 0, 10, ...,
		// 100, one frame each.
		for (int i = 0; i <= steps; i++)
		{
			EngineHost.SetMouse (new Vector3 (x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps, 0), true);
			EngineHost.Frame ();
		}
		EngineHost.SetMouse (new Vector3 (x2, y2, 0), false);
	}

	public void Wait (float seconds)
	{
		for (float t = 0; t < seconds; t += FrameTime)
		{
			EngineHost.Frame ();
		}
	}

	public void Show (string filter)
	{
		output.WriteLine (SceneManager.GetActiveScene ().name);
		foreach (GameObject o in Active ().Where (o => o.name.Contains (filter, StringComparison.OrdinalIgnoreCase)))
		{
			string shown = Shown (o);
			if (shown == null)
			{
				continue;
			}
			Transform t = o.transform;
			output.WriteLine (string.Format (CultureInfo.InvariantCulture, "{0} ({1:0.##}, {2:0.##}) scale {3:0.##} rot {4:0.#} {5}",
				o.name, t.position.x, t.position.y, t.localScale.x, t.eulerAngles.z, shown));
		}
	}

	static string Shown (GameObject o)
	{
		// Checks run in order and the first found wins, so an object with both Text and Image
		// prints its text.
		Text text = o.GetComponent<Text> ();
		if (text != null)
		{
			return "\"" + (text.text ?? string.Empty).Replace ("\n", "\\n") + "\"";
		}
		TextMesh mesh = o.GetComponent<TextMesh> ();
		if (mesh != null)
		{
			return "\"" + (mesh.text ?? string.Empty).Replace ("\n", "\\n") + "\"";
		}
		Image image = o.GetComponent<Image> ();
		if (image != null)
		{
			return "image " + (image.sprite != null ? image.sprite.name : "-");
		}
		SpriteRenderer sr = o.GetComponent<SpriteRenderer> ();
		if (sr != null)
		{
			return "sprite " + (sr.sprite != null ? sr.sprite.name : "-");
		}
		CanvasGroup group = o.GetComponent<CanvasGroup> ();
		if (group != null)
		{
			return string.Format (CultureInfo.InvariantCulture, "group alpha {0:0.##}", group.alpha);
		}
		return null;
	}
}
