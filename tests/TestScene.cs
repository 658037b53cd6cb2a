/*
 * Test helper: a fresh scene for each test. Drops the stand-in's scene and the game's singletons
 * and static lists, points the saves at a new folder, builds the host's scene and returns the
 * host's command runner, so a test drives the game as the player does.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestScene
{
	public static string SaveDir { get; private set; }

	// Resets the game and the stand-in; keepSaves starts the program again over the same folder.
	public static void Reset(bool keepSaves = false)
	{
		Engine.Reset();
		foreach (Type type in new[] { typeof(GameMsg).Assembly, typeof(AdManager).Assembly }.SelectMany(a => a.GetTypes()))
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
				if (field.FieldType == type && !field.IsInitOnly && !field.IsLiteral)
					field.SetValue(null, null);
		MahjongTile.ResetStaticVariable();
		GameMsg.Reset(GameMsg.None);
		if (!keepSaves || SaveDir == null)
			SaveDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", SaveDir);
		Screen.width = 720;
		Screen.height = 1280;
		UnityEngine.Random.InitState(1234);
	}

	// A new start of the program: the scene is built and the title is up after waitSeconds.
	public static Commands Start(bool keepSaves = false, float waitSeconds = 3f)
	{
		Reset(keepSaves);
		SceneBuilder.Build();
		Commands commands = new Commands();
		commands.Run("wait " + waitSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
		return commands;
	}

	public static IBaseForm Top { get { return FormManager.GetInstance().GetTopForm(); } }
}
