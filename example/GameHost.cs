// The example plays Unity's part: it builds the scene that Unity's editor would hold, runs the
// frame loop of the stand-in engine and takes typed commands, giving the screen as text after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds a scene whose Main object carries the map and the interface, which refer to each other,
/// and drives it only through PlayerLoop frames and the Input and GUI.Click values. The results are
/// read back as text from what the GUI recorded on the last frame.
/// </summary>
public class GameHost
{
	public TileMap MainMap;
	public GUIScript Interface;
	GameObject BlackQuad;
	GameObject MenuHelp;
	AudioSource[] Sounds;
	/// <summary>
	/// For each sound, the PlayCount that ScreenText has already reported, so each play is printed
	/// once.
	/// </summary>
	int[] SoundsHeard;

	public GameHost()
	{
		// Clears the object list that PlayerLoop holds for the whole process, so each new host,
		// one per test, starts without the last host's objects.
		PlayerLoop.NewScene();
		GameObject Main = new GameObject("Main");
		MainMap = Main.AddComponent("TileMap") as TileMap;
		Interface = Main.AddComponent("GUIScript") as GUIScript;
		MainMap.Interface = Interface;
		Interface.MainMap = MainMap;
		// DrawTexture records only a texture's name, so these names are what ScreenText prints, as
		// in "Texture VictoryTex".
		MainMap.TileTex = Blank("TileTex");
		MainMap.RedOutTex = Blank("RedOutTex");
		MainMap.GraphTex = Blank("GraphTex");
		Interface.VictoryTex = Blank("VictoryTex");
		Interface.MySkin = new GUISkin();

		BlackQuad = new GameObject("BlackQuad");
		(BlackQuad.AddComponent("SpriteRenderer") as SpriteRenderer).color = new Color(0, 0, 0);
		MainMap.BlackQuad = BlackQuad.transform;
		MenuHelp = new GameObject("MenuHelp");
		Interface.MenuHelp = MenuHelp.transform;
		Interface.MenuBlocker = new GameObject("MenuBlocker").transform;

		// Index 0 is the start sound and index 1 the win sound; SoundsHeard is sized to match.
		Sounds = new AudioSource[] { Sound("SoundPuzzleStart"), Sound("SoundPuzzleWin") };
		SoundsHeard = new int[Sounds.Length];
		MainMap.SoundPuzzleStart = Sounds[0].transform;
		MainMap.SoundPuzzleWin = Sounds[1].transform;

		// The board (world x 0..6.75, y 0..-5.46) shows right of the menu on the 960x600 screen.
		GameObject Eye = new GameObject("Main Camera");
		(Eye.AddComponent("Camera") as Camera).orthographicSize = 4;
		// At size 4 the camera shows 8 world units over 600 pixels, which is 75 pixels a unit.
		// Board x 0 maps to (0 - 1.775) * 75 + 480 = 346.875 px and x 6.75 maps to 853.125 px,
		// while y 0 and -5.46 map to 504.75 and 95.25, centred vertically.
		Eye.transform.position = new Vector3(1.775f, -2.73f, -10);

		// The first frame runs Start on every behaviour and records the first GUI, so ScreenText
		// right after construction shows the launch screen.
		PlayerLoop.RunFrame();
	}

	static Texture2D Blank(string Name)
	{
		return new Texture2D(1, 1) { name = Name };
	}

	static AudioSource Sound(string Name)
	{
		return new GameObject(Name).AddComponent("AudioSource") as AudioSource;
	}

	// Runs one command line and gives the screen, or a short message when the line does nothing.
	public string Command(string Line)
	{
		string[] Words = Line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// A word that is not a number becomes -1, so "frames x" fails the check below and gets the
		// usage message.
		int[] Numbers = Words.Skip(1).Select(Word => int.TryParse(Word, out int Number) ? Number : -1).ToArray();
		if (Words.Length > 1 && Words[0] == "click")
		{
			// Rejoining with single spaces lets a multi-word caption such as "Next Level" match.
			string Text = string.Join(" ", Words.Skip(1));
			Vector2? Point = null;
			// Positions come from the previous frame's drawing, and the loop does not stop early,
			// so the last drawn match wins.
			foreach (GUI.Control Drawing in GUI.Drawn)
			{
				if (Drawing.Text == Text)
					Point = Drawing.Position.center;
				else if (Drawing.Cells != null && Array.IndexOf(Drawing.Cells, Text) >= 0)
					Point = Drawing.CellPositions[Array.IndexOf(Drawing.Cells, Text)].center;
			}
			if (Point == null)
				return "no control \"" + Text + "\" was drawn";
			// The next frame's OnGUI hands this point to the first control whose rect holds it,
			// and the point is cleared at that frame's end.
			GUI.Click = Point;
			PlayerLoop.RunFrame();
		}
		else if (Words.Length == 5 && Words[0] == "drag")
		{
			GameObject From = GameObject.Find("TileBack_" + Numbers[0] + "_" + Numbers[1]);
			GameObject To = GameObject.Find("TileBack_" + Numbers[2] + "_" + Numbers[3]);
			if (From == null || To == null)
				return "no such cell";
			// The step count is the larger coordinate difference; "drag 6 4 4 4" gives 2, which
			// means 20 move frames.
			Drag(Camera.main.WorldToScreenPoint(From.transform.position), Camera.main.WorldToScreenPoint(To.transform.position), Math.Max(Math.Abs(Numbers[2] - Numbers[0]), Math.Abs(Numbers[3] - Numbers[1])));
		}
		else if (Words.Length == 2 && Words[0] == "frames" && Numbers[0] >= 0)
		{
			for (int i = 0; i < Numbers[0]; i++)
				PlayerLoop.RunFrame();
		}
		else
		{
			return "commands: click TEXT, drag X0 Y0 X1 Y1, frames N";
		}
		return ScreenText();
	}

	// Presses over the first point, moves to the second in ten frames a cell, then releases.
	static void Drag(Vector3 From, Vector3 To, int Cells)
	{
		// One cell gives 10 steps, and the loop runs i = 0..10, so t = 0, 0.1, …, 1 over 11
		// frames. The first of these frames already sees the button down at From.
		int Steps = 10 * Math.Max(1, Cells);
		Input.SetMouseButton(0, true);
		for (int i = 0; i <= Steps; i++)
		{
			float t = (float)i / Steps;
			Input.mousePosition = new Vector3(From.x + (To.x - From.x) * t, From.y + (To.y - From.y) * t, 0);
			PlayerLoop.RunFrame();
		}
		Input.SetMouseButton(0, false);
		// One more frame lets the scripts see the button released.
		PlayerLoop.RunFrame();
	}

	public string ScreenText()
	{
		List<string> Lines = new List<string>();
		// Lines follow draw order. A grid marks its selected cell with "*", as in "Grid Easy* |
		// Medium".
		foreach (GUI.Control Drawing in GUI.Drawn)
		{
			if (Drawing.Cells != null)
				Lines.Add("Grid " + string.Join(" | ", Drawing.Cells.Select((Cell, i) => i == Drawing.Selected ? Cell + "*" : Cell)));
			else
				Lines.Add(Drawing.Kind + " " + Drawing.Text + (Drawing.Style != null ? " (style)" : ""));
		}
		if (MenuHelp.activeSelf)
			Lines.Add("help shown");
		if (BlackQuad.activeSelf)
			Lines.Add("overlay " + (BlackQuad.renderer as SpriteRenderer).color.a.ToString("0.00", CultureInfo.InvariantCulture));
		char[,] Board = new char[8, 8];
		// Only tiles on active objects are found, and PosX and PosY must lie in 0..7 for this
		// array.
		foreach (TileScript Tile in UnityEngine.Object.FindObjectsOfType<TileScript>())
			Board[Tile.PosX, Tile.PosY] = Tile.IsStar ? '*' : Tile.IsEnergy ? 'O' : 'o';
		for (int y = 0; y < 8; y++)
			Lines.Add((y % 2 == 1 ? " " : "") + string.Join(" ", Enumerable.Range(0, 8).Select(x => Board[x, y] == '\0' ? '.' : Board[x, y])));
		for (int i = 0; i < Sounds.Length; i++)
		{
			// Prints one line per play since the last call, then advances the counter.
			for (; SoundsHeard[i] < Sounds[i].PlayCount; SoundsHeard[i]++)
				Lines.Add("sound " + Sounds[i].gameObject.name);
		}
		return string.Join("\n", Lines);
	}
}
