// The start: does the engine player's part. Registers the prefabs and scenes the engine would hold,
// loads scene 0 and runs frames, driven by typed commands (one a line) on standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	const int FPS = 60;

	public static int Main(string[] args)
	{
		Boot();
		Console.WriteLine(Describe());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			string answer = Run(line);
			if (answer != null)
				Console.WriteLine(answer);
			if (EngineHost.QuitRequested)
				return 0;
		}
		Run("quit");
		return 0;
	}

	// registers everything and loads scene 0, as the engine's player does when it starts
	public static void Boot()
	{
		EngineHost.Reset();
		SocialStandIns.Register();
		Scenes.Register();
		Application.LoadLevel(0);
		EngineHost.Frame();
	}

	// runs one command; returns what to print (null when nothing)
	public static string Run(string line)
	{
		string[] w = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
		case "click":
			return Tap(string.Join(" ", w, 1, w.Length - 1), 0, 0);
		case "drag":
			return Tap(string.Join(" ", w, 1, w.Length - 3), Num(w[w.Length - 2]), Num(w[w.Length - 1]));
		case "press":
			EngineHost.PressButton(w[1]);
			Frames(2);
			break;
		case "key":
			EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
			Frames(2);
			break;
		case "wait":
			Frames((int)Math.Round(Num(w[1]) * FPS));
			break;
		case "show":
			return Show();
		case "quit":
			Application.Quit();
			Frames(2);
			break;
		default:
			return "unknown command: " + w[0];
		}
		return Describe();
	}

	static float Num(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n && !EngineHost.QuitRequested; i++)
			EngineHost.Frame();
	}

	// the visible UI item of that name (the last one found when several share it)
	public static UIBaseItem Visible(string name)
	{
		UIBaseItem found = null;
		foreach (UIBaseItem item in UnityEngine.Object.FindObjectsOfType(typeof(UIBaseItem)))
		{
			if (item.name == name && item.Visible && item.ComputedRect.width > 0)
				found = item;
		}
		return found;
	}

	// taps (or drags from) the centre of a visible item; the UI works in GUI space (y down)
	static string Tap(string name, float dx, float dy)
	{
		UIBaseItem item = Visible(name);
		if (item == null)
			return "no visible item: " + name + "\n" + Describe();
		Vector2 p = item.ComputedRect.center;
		p.y = Screen.height - p.y;
		EngineHost.SetMouse(p, true);
		Frames(1);
		const int steps = 10;
		for (int i = 1; i <= steps && (dx != 0 || dy != 0); i++)
		{
			EngineHost.SetMouse(p + new Vector2(dx * i / steps, -dy * i / steps), true);
			Frames(1);
		}
		EngineHost.SetMouse(p + new Vector2(dx, -dy), false);
		Frames(3);
		return Describe();
	}

	// the scene and the pages shown
	public static string Describe()
	{
		List<string> pages = new List<string>();
		foreach (UIRootItem root in UnityEngine.Object.FindObjectsOfType(typeof(UIRootItem)))
		{
			if (root.Visible)
				pages.Add(root.name);
		}
		return "scene: " + Application.loadedLevelName + " | page: " + (pages.Count == 0 ? "-" : string.Join(", ", pages.ToArray()));
	}

	// the scene, the visible pages and their visible items with their texts
	static string Show()
	{
		StringWriter o = new StringWriter();
		o.WriteLine(Describe());
		foreach (UIRootItem root in UnityEngine.Object.FindObjectsOfType(typeof(UIRootItem)))
		{
			if (!root.Visible)
				continue;
			o.WriteLine("[" + root.name + "]");
			foreach (UIBaseItem item in root.GetComponentsInChildren<UIBaseItem>())
			{
				if (item == root || !item.Visible)
					continue;
				UIText text = item as UIText;
				o.WriteLine("  " + item.name + (text != null ? " \"" + text.m_text + "\"" : ""));
			}
		}
		return o.ToString().TrimEnd();
	}
}
