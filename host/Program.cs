/*
 * The start: sets the screen size from GAME_SCREEN_WIDTH / GAME_SCREEN_HEIGHT (720 x 1280 unless
 * set), builds the scene and runs the commands read from standard input, one a line, until the
 * input ends. The save folder is GAME_SAVE_DIR, read by the stand-in.
 */
using System;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Screen.width = Size("GAME_SCREEN_WIDTH", 720);
		Screen.height = Size("GAME_SCREEN_HEIGHT", 1280);
		SceneBuilder.Build();

		Commands commands = new Commands();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			Console.Write(commands.Run(line));
		}
	}

	static int Size(string name, int nDefault)
	{
		string value = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(value) ? nDefault : int.Parse(value);
	}
}
