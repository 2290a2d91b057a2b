// The jobs and the rules they rest on, played through the example's scene and commands.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds a fresh host, which resets the shared scene, and plays the game through text
/// commands before checking tiles and screen text.
/// </summary>
public class GameTests
{
	/// <summary>
	/// The menu and board are in play after the Start click.
	/// </summary>
	static GameHost Started()
	{
		GameHost Host = new GameHost();
		Host.Command("click Start");
		return Host;
	}

	static TileScript[] Tiles()
	{
		return UnityEngine.Object.FindObjectsOfType<TileScript>();
	}

	static TileScript TileAt(int X, int Y)
	{
		// Single also fails if two tiles share the cell.
		return Tiles().Single(Tile => Tile.PosX == X && Tile.PosY == Y);
	}

	static string Layout()
	{
		// Sorting makes the string independent of find order, so layouts can be compared for
		// equality.
		return string.Join(" ", Tiles().Select(Tile => Tile.PosX + "," + Tile.PosY).OrderBy(Cell => Cell));
	}

	static void AssertColour(Color Expected, Color Actual)
	{
		// Only red, green and blue are compared, within 1e-4; alpha is ignored.
		Assert.Equal(new[] { Expected.r, Expected.g, Expected.b }, new[] { Actual.r, Actual.g, Actual.b }, (a, b) => Math.Abs(a - b) < 1e-4);
	}

	static float Overlay(string Screen)
	{
		// Reads the two-decimal alpha that ScreenText prints with a point.
		return float.Parse(Regex.Match(Screen, @"overlay ([\d.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
	}

	[Fact]
	public void LaunchShowsOnlyStartOverLevelOne()
	{
		Assert.StartsWith("Button Start\nhelp shown\n", new GameHost().ScreenText());
		// Level 1 has four tiles with the star at (6,4).
		Assert.Equal(4, Tiles().Length);
		Assert.True(TileAt(6, 4).IsStar);
	}

	[Fact]
	public void StartShowsTheMenuAndHelpGoesBack()
	{
		GameHost Host = new GameHost();
		string Menu = Host.Command("click Start");
		Assert.DoesNotContain("help shown", Menu);
		Assert.Contains("Box Current Path\nButton Reset\nButton Undo\nLabel Levels (style)\nGrid Level 1*\nLabel Random\nButton New Random\nGrid Easy* | Medium | Hard | Unknown\n", Menu);
		// The Help button is expected first only on the frame after the Start click.
		Assert.StartsWith("Button Help\n", Host.Command("frames 1"));
		Host.Command("click Help");
		Assert.StartsWith("Button Start\nhelp shown\n", Host.Command("frames 1"));
	}

	[Fact]
	public void StarTakesStarColourAndOtherTilesNormalColour()
	{
		GameHost Host = Started();
		// Screen point (0,0) maps to world x = 1.775 - 480 / 75 = -4.625, left of the board, so
		// the pointer rests over no tile while the colours are checked.
		Input.mousePosition = new Vector3();
		Host.Command("frames 60");
		AssertColour(new Color(0.1f, 0, 0.5f), (TileAt(6, 4).renderer as SpriteRenderer).color);
		AssertColour(new Color(0.3f, 0, 1), (TileAt(3, 4).renderer as SpriteRenderer).color);
	}

	[Fact]
	public void DraggingMovesAPoweredTileAndBlocksAnUnpoweredOne()
	{
		GameHost Host = Started();
		TileScript Star = TileAt(6, 4);
		Host.Command("drag 6 4 5 4");
		Assert.Equal((5, 4), (Star.PosX, Star.PosY));
		TileScript Unpowered = TileAt(3, 4);
		// The tile at (3,4) is expected to stay put and record a block time.
		Host.Command("drag 3 4 2 4");
		Assert.Equal((3, 4), (Unpowered.PosX, Unpowered.PosY));
		Assert.True(Unpowered.TimeLastBlock > 0);
	}

	[Fact]
	public void WinningShowsVictoryOnceAndNextLevelLoadsTheNext()
	{
		GameHost Host = Started();
		// Moving the star two cells left wins level 1 within the drag.
		string Won = Host.Command("drag 6 4 4 4");
		Assert.True(Host.MainMap.IsWinState());
		Assert.Contains("Texture VictoryTex\nButton Next Level\n", Won);
		Assert.Single(Won.Split('\n'), Line => Line == "sound SoundPuzzleWin");
		// Twenty more frames give no repeat of the win sound, and the overlay alpha is expected to
		// rise.
		string Later = Host.Command("frames 20");
		Assert.DoesNotContain("sound", Later);
		Assert.True(Overlay(Later) > Overlay(Won));
		Assert.True(TileAt(3, 4).TileGraphObj.color.r > 0);
		string Next = Host.Command("click Next Level");
		Assert.Contains("Grid Level 1 | Level 2*\n", Next);
		Assert.Contains("sound SoundPuzzleStart", Next);
		// Level 2 has seven tiles.
		Assert.Equal(7, Tiles().Length);
	}

	[Fact]
	public void NextLevelUnlocksOnlyFromTheLastUnlockedLevelAndStopsAtSixteen()
	{
		GameHost Host = Started();
		Host.Command("drag 6 4 4 4");
		Host.Command("click Next Level");
		Host.Command("click Level 1");
		Host.Command("drag 6 4 4 4");
		// Winning level 1 again while level 2 is already unlocked is expected to unlock nothing
		// more.
		Assert.Contains("Grid Level 1 | Level 2*\n", Host.Command("click Next Level"));
		Host.Interface.SetVisibleLevel(16);
		// A frame is needed so the grid is redrawn with sixteen entries before a click can find
		// them.
		Host.Command("frames 1");
		Host.Command("click Level 16");
		// Level 1's layout under the Level 16 row, so it can be won here.
		Host.MainMap.StartPremadeLevel(1, false);
		string Last = Host.Command("drag 6 4 4 4");
		Assert.Contains("Texture VictoryTex", Last);
		// No Next Level button is expected after winning level 16.
		Assert.DoesNotContain("Next Level", Last);
	}

	[Fact]
	public void LevelListLoadsAnUnlockedLevelAndListsNoMore()
	{
		GameHost Host = Started();
		Host.Interface.SetVisibleLevel(3);
		// The new entries appear only on the next drawn frame.
		Assert.Contains("Grid Level 1* | Level 2 | Level 3\n", Host.Command("frames 1"));
		string Loaded = Host.Command("click Level 3");
		Assert.Contains("Level 3*", Loaded);
		Assert.Contains("sound SoundPuzzleStart", Loaded);
		Assert.True(TileAt(4, 4).IsStar);
		// Level 4 was never drawn, so the click finds no control.
		Assert.StartsWith("no control", Host.Command("click Level 4"));
	}

	[Fact]
	public void UndoPutsBackOneMoveAndResetTheStart()
	{
		GameHost Host = Started();
		string Start = Layout();
		// Undo with an empty history is expected to leave the layout unchanged.
		Host.Command("click Undo");
		Assert.Equal(Start, Layout());
		TileScript Star = TileAt(6, 4);
		Host.Command("drag 6 4 7 4");
		Host.Command("drag 7 4 7 5");
		// One undo reverses only the second move.
		Host.Command("click Undo");
		Assert.Equal((7, 4), (Star.PosX, Star.PosY));
		Host.Command("click Reset");
		Assert.Equal(Start, Layout());
	}

	[Fact]
	public void HistoryKeepsTheLastThirtyMoves()
	{
		GameHost Host = Started();
		TileScript Star = TileAt(6, 4);
		// Thirty-one alternating moves are made, and the first one puts the star on (7,4). If only
		// 30 are kept, 30 undos reach the state after that first move, and the 31st undo changes
		// nothing.
		for (int Move = 0; Move < 31; Move++)
			Host.Command(Move % 2 == 0 ? "drag 6 4 7 4" : "drag 7 4 6 4");
		for (int Undo = 0; Undo < 31; Undo++)
			Host.Command("click Undo");
		Assert.Equal((7, 4), (Star.PosX, Star.PosY));
	}

	[Theory]
	[InlineData("Easy", 4, 7)]
	[InlineData("Medium", 9, 12)]
	[InlineData("Hard", 14, 17)]
	[InlineData("Unknown", 19, 23)]
	public void NewRandomBuildsALevelOfItsSizeWhoseSolutionWins(string Difficulty, int Fewest, int Most)
	{
		GameHost Host = Started();
		Host.Command("click " + Difficulty);
		Assert.Contains("sound SoundPuzzleStart", Host.Command("click New Random"));
		string Random = Host.Command("frames 1");
		// After a frame the Random label carries a style and the level grid has no selection.
		Assert.Contains("Label Levels\nGrid Level 1\nLabel Random (style)\n", Random);
		Assert.Contains(Difficulty + "*", Random);
		Assert.InRange(Tiles().Length, Fewest, Most);
		// The number of distinct cells equals the tile count, so no two tiles share a cell.
		Assert.Equal(Tiles().Length, Layout().Split(' ').Distinct().Count());
		Host.MainMap.ViewSolution();
		Host.Command("frames 1");
		Assert.True(Host.MainMap.IsWinState());
	}

	[Fact]
	public void CallersCallsLogTheBoardAndScrambleANewResetPoint()
	{
		GameHost Host = Started();
		StringWriter Log = new StringWriter();
		TextWriter Out = Console.Out;
		// Debug.Log writes to Console, so the log is captured here and output is restored before
		// asserting.
		Console.SetOut(Log);
		Host.MainMap.WriteCellsToLog();
		Console.SetOut(Out);
		string[] Lines = Log.ToString().Split('\n');
		Assert.Equal(4, Lines.Count(Line => Line.StartsWith("AddSprite (")));
		Assert.Contains("AddSprite (3,3, 0,0,0,0,0,1);", Lines);
		Assert.Contains("SetMainStart(6,4);", Lines);

		Host.MainMap.WantScramble();
		Host.Command("frames 1");
		string Scrambled = Layout();
		Host.Command("click Reset");
		// Reset is expected to return to the scrambled layout, not to level 1's.
		Assert.Equal(Scrambled, Layout());
	}

	[Fact]
	public void NeighbourStepDependsOnRowParityAndStopsAtTheEdge()
	{
		GameHost Host = Started();
		TileMap Map = Host.MainMap;
		int X = -1;
		int Y = -1;
		// From even row 4, up-right keeps x at 3 and down-left lowers it to 2. From odd row 3,
		// down-right raises x to 4 and up-left keeps it at 3.
		Assert.True(Map.GetMoveNewPos(3, 4, MoveDir.RTop, ref X, ref Y));
		Assert.Equal((3, 3), (X, Y));
		Assert.True(Map.GetMoveNewPos(3, 4, MoveDir.LDown, ref X, ref Y));
		Assert.Equal((2, 5), (X, Y));
		Assert.True(Map.GetMoveNewPos(3, 3, MoveDir.RDown, ref X, ref Y));
		Assert.Equal((4, 4), (X, Y));
		Assert.True(Map.GetMoveNewPos(3, 3, MoveDir.LTop, ref X, ref Y));
		Assert.Equal((3, 2), (X, Y));
		Assert.False(Map.GetMoveNewPos(7, 3, MoveDir.RTop, ref X, ref Y));
		Assert.False(Map.GetMoveNewPos(0, 0, MoveDir.LTop, ref X, ref Y));
		Assert.False(Map.GetMoveNewPos(3, 3, MoveDir.None, ref X, ref Y));
		// Failed calls leave X and Y as the last successful call set them.
		Assert.Equal((3, 2), (X, Y));

		TileScript Star = TileAt(6, 4);
		Host.Command("drag 6 4 7 4");
		// The star on column 7 cannot move right, so it stays and records a block.
		Assert.False(Map.MoveTile(Star, MoveDir.Right, false));
		Assert.Equal((7, 4), (Star.PosX, Star.PosY));
		Assert.True(Star.TimeLastBlock > 0);
	}

	[Fact]
	public void MovesCarryOnlyTilesLinkedBothWays()
	{
		GameHost Host = Started();
		TileScript Ahead = Host.MainMap.AddSprite(5, 4, new GraphConnect(1, 1, 0, 0, 0, 0));
		TileScript Unlinked = Host.MainMap.AddSprite(4, 4, new GraphConnect());
		Host.Command("drag 6 4 5 4");
		// Level 1's four cells plus the two added tiles: nothing moved.
		Assert.Equal("3,3 3,4 4,4 4,5 5,4 6,4", Layout());
		Assert.True(Ahead.TimeLastBlock > 0 && Unlinked.TimeLastBlock > 0);

		// Started builds a fresh scene, so the tiles added above are gone.
		Host = Started();
		Ahead = Host.MainMap.AddSprite(5, 4, new GraphConnect(1, 1, 0, 0, 0, 0));
		TileScript Behind = Host.MainMap.AddSprite(7, 4, new GraphConnect(1, 0, 0, 0, 0, 0));
		Host.Command("drag 6 4 5 4");
		Assert.True(TileAt(5, 4).IsStar);
		Assert.Equal((4, 4), (Ahead.PosX, Ahead.PosY));
		// All three tiles are expected to shift one cell left together.
		Assert.Equal((6, 4), (Behind.PosX, Behind.PosY));
	}

	[Fact]
	public void PowerFlowsOnlyOverMatchedLinksAndWarnsOnUnmatchedOnes()
	{
		GameHost Host = Started();
		Host.Interface.SetVisibleLevel(2);
		Host.Command("frames 1");
		Host.Command("click Level 2");
		// These four drags are expected to bring the star to (3,5).
		foreach (string Step in new[] { "5 1 5 2", "5 2 4 3", "4 3 4 4", "4 4 3 5" })
			Host.Command("drag " + Step);
		Assert.True(TileAt(3, 5).IsStar);
		Assert.True(TileAt(3, 6).IsEnergy && TileAt(4, 6).IsEnergy);
		Assert.False(TileAt(3, 4).IsEnergy);
		Assert.True(TileAt(3, 6).RedWarn[(int)MoveDir.RDown].activeSelf);
		Assert.False(TileAt(3, 6).RedWarn[(int)MoveDir.RTop].activeSelf);
		Assert.False(TileAt(3, 4).RedWarn[(int)MoveDir.Right].activeSelf);
	}

	[Fact]
	public void NoWinWhileALinkFacesAnEmptyCell()
	{
		GameHost Host = Started();
		// This tile is expected to end powered, yet the board must not count as won.
		Host.MainMap.AddSprite(4, 3, new GraphConnect(0, 1, 0, 0, 1, 0));
		Host.Command("drag 6 4 4 4");
		Assert.All(Tiles(), Tile => Assert.True(Tile.IsEnergy));
		Assert.False(Host.MainMap.IsWinState());
	}

	[Fact]
	public void LevelsOneToSixteenLoadEachWithAStar()
	{
		GameHost Host = new GameHost();
		Levels Made = new Levels(Host.MainMap);
		// Only levels 1 to 16 are expected to load.
		Assert.False(Made.LoadLevel(0));
		Assert.False(Made.LoadLevel(17));
		for (int Level = 1; Level <= 16; Level++)
		{
			Host.MainMap.StartPremadeLevel(Level, false);
			Assert.True(Made.LoadLevel(Level));
			Host.Command("frames 1");
			// After a frame, each level is expected to have exactly one star.
			Assert.Single(Tiles(), Tile => Tile.IsStar);
		}
	}
}
