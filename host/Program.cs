using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part. It reads the options, starts the game at its boot scene, then runs the
/// commands read one a line from standard input: the frames, the finger, the back key, and what is shown.
/// </summary>
public static class Program
{
	private const string USAGE = "usage: Host [--data FOLDER] [--offline] [--seed N] [--name NAME] < commands";
	private const string COMMANDS = "commands: frames N | press METHOD [ARG] | tap X Y | drag X1 Y1 X2 Y2 | back | network on|off | show | units | quit";

	// Frames a drag takes to move from its start to its end.
	private const int DRAG_FRAMES = 10;

	public static int Main(string[] args)
	{
		string dataFolder = "data";
		bool offline = false;
		int seed = 0;
		for (int i = 0; i < args.Length; i++)
		{
			bool hasValue = i + 1 < args.Length;
			if (args[i] == "--offline")
			{
				offline = true;
			}
			else if (args[i] == "--data" && hasValue)
			{
				dataFolder = args[++i];
			}
			else if (args[i] == "--seed" && hasValue && int.TryParse(args[i + 1], out seed))
			{
				i++;
			}
			else if (args[i] == "--name" && hasValue)
			{
				FacebookFacade.LocalPlayerName = args[++i];
			}
			else
			{
				Console.Error.WriteLine(USAGE);
				return 2;
			}
		}
		Directory.CreateDirectory(dataFolder);
		Engine.Reset(Path.GetFullPath(dataFolder), seed);
		Engine.Offline = offline;
		GameServer.Offline = offline;
		GameScenes.Register();
		Application.LoadLevel(GameScenes.BOOT);
		bool interactive = !Console.IsInputRedirected;
		while (true)
		{
			if (interactive)
			{
				Console.Write("> ");
			}
			string line = Console.ReadLine();
			if (line == null)
			{
				return 0;
			}
			line = line.Trim();
			if (line == "" || line.StartsWith("#"))
			{
				continue;
			}
			if (!interactive)
			{
				Console.WriteLine("> " + line);
			}
			if (!run(line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)))
			{
				return 0;
			}
		}
	}

	// Runs one command; false when it is quit.
	private static bool run(string[] words)
	{
		float[] n;
		switch (words[0])
		{
		case "frames":
			n = numbers(words, 1);
			if (n != null)
			{
				frames((int)n[0]);
				return true;
			}
			break;
		case "press":
			if (words.Length == 2 || words.Length == 3)
			{
				PlayerView.Press(words[1], words.Length == 3 ? words[2] : null);
				return true;
			}
			break;
		case "tap":
			n = numbers(words, 2);
			if (n != null)
			{
				touch(new Vector2(n[0], n[1]), new Vector2(n[0], n[1]), 0);
				return true;
			}
			break;
		case "drag":
			n = numbers(words, 4);
			if (n != null)
			{
				touch(new Vector2(n[0], n[1]), new Vector2(n[2], n[3]), DRAG_FRAMES);
				return true;
			}
			break;
		case "back":
			Engine.SetKey(KeyCode.Escape, true);
			frames(1);
			Engine.SetKey(KeyCode.Escape, false);
			return true;
		case "network":
			if (words.Length == 2 && (words[1] == "on" || words[1] == "off"))
			{
				Engine.Offline = words[1] == "off";
				GameServer.Offline = Engine.Offline;
				return true;
			}
			break;
		case "show":
			PlayerView.Show();
			return true;
		case "units":
			PlayerView.Units();
			return true;
		case "quit":
			return false;
		}
		Console.WriteLine("[host] " + COMMANDS);
		return true;
	}

	private static void frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.RunFrame();
			PlayerView.Observe();
		}
	}

	// The finger goes down at from for a frame, moves to to over the given frames, and is lifted there (the
	// frame it is lifted in runs too).
	private static void touch(Vector2 from, Vector2 to, int moveFrames)
	{
		Engine.SetTouch(true, from);
		frames(1);
		for (int i = 1; i <= moveFrames; i++)
		{
			float t = (float)i / moveFrames;
			Engine.SetTouch(true, new Vector2(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t));
			frames(1);
		}
		Engine.SetTouch(false, to);
		frames(1);
	}

	// The command's numbers, or null when it has not exactly that many.
	private static float[] numbers(string[] words, int count)
	{
		if (words.Length != count + 1)
		{
			return null;
		}
		float[] values = new float[count];
		for (int i = 0; i < count; i++)
		{
			if (!float.TryParse(words[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
			{
				return null;
			}
		}
		return values;
	}
}
