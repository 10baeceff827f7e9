/*
 * The start: plays the engine's part. Boots the objects that live for the whole app, loads the
 * first scene, then runs one command a line from a script file (or stdin) and a frame after each.
 */
using System;
using System.IO;

public static class Program
{
	public static int Main (string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader (args [0]) : Console.In;
		new Host (Console.Out).Run (input);
		return 0;
	}
}
