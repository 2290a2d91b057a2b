/*
 * Runs a hex-grid sliding puzzle on an 8x8 offset grid: it builds levels, either premade or
 * randomly grown and then scrambled, turns mouse drags into tile moves, and checks for a win.
 * Tiles live both in the flat Sprites list and in Cells[x][y], and MoveTile and the history
 * restores keep the two in step. Each fixed step, DragBehavior reads the mouse, previews a move
 * with a dry run, and commits it when the cursor reaches another cell, saving a snapshot for Undo.
 * UpdateEnergySprites then floods energy out from star tiles through mutually connected sides,
 * each tile ticks, and TestVictoryConditions decides the win. Start must run first: it cuts the
 * sprite sheets, creates the grid and background, loads the first level and only then sets IsInit,
 * which guards the public actions.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TileMap : MonoBehaviour
{
	/// <summary>
	/// Source of the tile body sprite and, tinted grey, of the background cells; only its first
	/// 64x64 square is used.
	/// </summary>
	public Texture2D TileTex;
	/// <summary>
	/// Sheet of connection-pattern sprites, cut in Start into 8 columns by 4 rows of 64-pixel
	/// cells; FindGraph picks a column and a row from it.
	/// </summary>
	public Texture2D GraphTex;
	public Texture2D RedOutTex;
	public Transform BlackQuad;
	public GUIScript Interface;
	//Sounds
	public Transform SoundPuzzleStart;
	public Transform SoundPuzzleWin;
	//Main core is the size of 8x8
	private Sprite MainSprite;
	private Sprite WarnSprite;
	/// <summary>
	/// Every live tile in creation order; it is iterated for energy, ticks and victory, and cleared
	/// with the level.
	/// </summary>
	private List<TileScript> Sprites;
	/// <summary>
	/// Grid lookup indexed Cells[x][y], where null marks an empty cell; it must agree with each
	/// tile's PosX/PosY.
	/// </summary>
	private List<List<TileScript>> Cells;
	/// <summary>
	/// Tiles collected by a dry-run MoveTile; DragBehavior offsets them as a drag preview and snaps
	/// them back to their cells on the next step.
	/// </summary>
	private List<TileScript> SpritesToMove;
	private int CellNumX = 8;
	private int CellNumY = 8;
	
	/// <summary>
	/// ResetTime and ResetNum form a counter that FixedUpdate advances about every 0.1 s of fixed
	/// time.
	/// </summary>
	private float ResetTime;
	private int ResetNum;
	private bool IsInit = false;
	/// <summary>
	/// Set by TestVictoryConditions; while it is true, dragging stops and the black quad fades in.
	/// </summary>
	private bool HaveWon = false;
	/// <summary>
	/// When true, FixedUpdate returns at once, freezing input, energy and win checks.
	/// </summary>
	public bool IsInHelp;
	
	private float GridSize;
	private float GridSizeY;
	
	private Color BackColor;
	/// <summary>
	/// Raised whenever the layout or connections change; FixedUpdate and ScrambleTest recompute
	/// energy while it is set.
	/// </summary>
	private bool NeedUpdateEnergy = true;
	
	/// <summary>
	/// Fade timer for the win screen: it is held at 1 while playing and runs down after a win, and
	/// the quad's alpha is 1 minus this value.
	/// </summary>
	public float TimeBlackScreen;
	
	/// <summary>
	/// Tile whose IsMouseOver was set on the last step, kept so the flag can be cleared when the
	/// cursor leaves it.
	/// </summary>
	private TileScript PrevOverideTile = null;
	//Drag management
	private TileScript DragTile = null;
	private bool WasMouseClic = false;
	/// <summary>
	/// World centre of the cell nearest the cursor, the origin from which the drag offset is
	/// measured.
	/// </summary>
	private Vector2 LastNearestPos = new Vector2();
	/// <summary>
	/// Unit vector 60 degrees above horizontal, the hex diagonal axis onto which diagonal drags are
	/// projected.
	/// </summary>
	private Vector2 TwistDir;
	private Vector2 DragLastDir = new Vector2();
	
	//Bunch of different graph sprites 
	private List<List<Sprite>> GraphSprites;
	
	//Save modules
	private SaveState SolutionSave;
	/// <summary>
	/// SolutionSave is the layout before scrambling and CurrentSave the layout the player started
	/// from; ViewSolution and ResetAll restore them.
	/// </summary>
	private SaveState CurrentSave;
	/// <summary>
	/// Snapshots taken before each committed player move, newest last, capped at 30 entries.
	/// </summary>
	private List<SaveState> History;
	private Levels MainLevels;
	
	//Temporary consturct
	private class TileConstruct
	{
		/// <summary>
		/// A pending cell for AutoAddSprites2 plus AddDir, the direction from the tile that queued
		/// it to this cell (None for the seed).
		/// </summary>
		public int PosX;
		public int PosY;
		public MoveDir AddDir;
		public TileConstruct(int InPosX,int InPosY,MoveDir InAddDir)
		{
			PosX = InPosX;
			PosY = InPosY;
			AddDir = InAddDir;
		}
	};
	#region Level expose
	public bool IsWinState()
	{
		return HaveWon;
	}
	#endregion
	void Start ()
	{
		// With the row step set to GridSize*sqrt(3)/2 (about 0.779) and odd rows shifted half a
		// step, all six neighbours of a cell sit exactly 0.9 apart: sqrt(0.45^2 + 0.779^2) = 0.9.
		GridSize = 0.9f;
		GridSizeY = GridSize * Mathf.Sqrt(3)/2;
		
		TimeBlackScreen = 0;
		MainLevels = new Levels(this);
		
		History = new List<SaveState>();
		Sprites = new List<TileScript>();
		Cells = new List<List<TileScript>>();
		SpritesToMove = new List<TileScript>();
		
		BackColor = new Color(0.3f,0.3f,0.3f);
		
		// (0.5, 0.866) is already unit length, so Normalize leaves it unchanged.
		TwistDir = new Vector2(0.5f,Mathf.Sqrt(3)/2);
		TwistDir.Normalize();
		
		// Sprites are created at 64 pixels per unit, so each 64-pixel cell is 1 world unit across,
		// slightly wider than the 0.9 spacing.
		MainSprite = Sprite.Create(TileTex , new Rect (0,0 , 64,64) , new Vector2(0.5f,0.5f) ,64);
		WarnSprite = Sprite.Create(RedOutTex , new Rect (0,0 , 64,64) , new Vector2(0.5f,0.5f) ,64);
		GraphSprites = new List<List<Sprite>>();
		// Cuts GraphTex into GraphSprites[column][row]: column i starts at x = i*64 and row j at y
		// = j*64, giving 8x4 = 32 sprites.
		const int w = 8;
		int h = 4;
		for (int i = 0;i < w;i++)
		{
			GraphSprites.Add(new List<Sprite>());
			for (int j = 0;j < h;j++)
			{
				Rect r = new Rect(i*64,j*64,64,64);
				Sprite s = Sprite.Create(GraphTex,r , new Vector2(0.5f,0.5f),64);
				GraphSprites[i].Add( s );
			}
		}
		
		// Fills every cell with null and lays the grey background hexagon once; ClearLevel later
		// destroys only tiles, so these backgrounds persist across levels.
		for (int i = 0;i < CellNumX;i++)
		{
			Cells.Add(new List<TileScript>());
			for (int j = 0;j < CellNumY;j++)
			{
				Cells[i].Add(null);
				AddBackSprite(i,j);
			}
		}
		// IsInit is set only after the first level exists, because FixedUpdate, Undo, ResetAll and
		// ViewSolution check it before touching Cells.
		StartCreateLevel();
		IsInit = true;
	}
	#region LevelControl
	//Clear only sprites
	void ClearLevel()
	{
		// Resets win state and history, destroys each tile's GameObject, and empties Cells and
		// Sprites; the background cells stay.
		HaveWon = false;
		NeedUpdateEnergy = true;
		History.Clear();
		for (int i = 0; i < Sprites.Count ;i++)
		{
			Destroy(Sprites[i].TileObj);
		}
		for (int i = 0;i < CellNumX;i++)
		{
			for (int j = 0;j < CellNumY;j++)
			{
				Cells[i][j] = null;
			}
		}
		Sprites.Clear();
	}
	public void SetMainStart(int x,int y)
	{
		// Marks the tile at (x,y) as a star, and an empty cell is ignored; star tiles seed the
		// energy flood fill.
		TileScript Star = Cells[x][y];
		if (Star != null)
		{
			Star.IsStar = true;
		}
	}
	public void StartPremadeLevel(int Index,bool PlaySound)
	{
		if (PlaySound){SoundPuzzleStart.audio.Play();}
		ClearLevel();
		// Both snapshots are taken from the same unscrambled layout, since a premade level is not
		// scrambled.
		MainLevels.LoadLevel(Index);
		BuildGraphSprites();
		SolutionSave = new SaveState(Cells);
		CurrentSave = new SaveState(Cells);
	}
	public void StartRandomLevel(int Index)
	{
		SoundPuzzleStart.audio.Play();
		ClearLevel();
		// Index picks the difficulty. Integer Random.Range excludes its upper bound, so the tile
		// budget is 5 to 8 by default, 10 to 13 for Index 1, 15 to 18 for Index 2 and 20 to 24 for
		// Index 3, each with its own extra-link chance and scramble length.
		int RandomCount = UnityEngine.Random.Range(5,9);
		float Percentage = 0.5f;
		int Loops = 500;
		if (Index == 1 )
		{
			RandomCount = UnityEngine.Random.Range(10,14);
			Loops = 200;
		}else if (Index == 2 )
		{
			Percentage = 0.7f;
			RandomCount = UnityEngine.Random.Range(15,19);
			Loops = 1000;
		}else if (Index == 3 )
		{
			RandomCount = UnityEngine.Random.Range(20,25);
			Percentage = 1f;
			Loops = 4000;
		}
		// Growth starts at (4,4), the same cell ScrambleTest uses as its centre, and the star is
		// placed there.
		int FullX = 4;
		int FullY = 4;
		AutoAddSprites2(FullX,FullY,RandomCount);
		SetMainStart(FullX,FullY);
		CrankConnections(Percentage);
		BuildGraphSprites();
		// The solution is saved after links and graphics are final but before scrambling, and
		// CurrentSave after it, so ResetAll returns to the scrambled start.
		SolutionSave = new SaveState(Cells);
		ScrambleTest(Loops);
		CurrentSave = new SaveState(Cells);
	}
	public void StartCreateLevel()
	{
		//No scramble since this is a pre configured level
		StartPremadeLevel(1,false);
	}
	public void WriteCellsToLog()
	{
		//Main star positions
		int mx = 0;
		int my = 0;
		// Builds one text line per tile in the form AddSprite (x,y, c1,...,c6); with the six
		// connection flags written as 1 or 0, followed by a SetMainStart line, and prints it to
		// the Unity console. With no star the last line falls back to (0,0); with several stars,
		// the last one found wins.
		string CreateLog = string.Empty;
		for (int i = 0;i < Sprites.Count ;i++)
		{
			TileScript Tile = Sprites[i];
			string Line = "";
			Line += "AddSprite (";
			Line += Tile.PosX;
			Line += ",";
			Line += Tile.PosY;
			Line += ", ";
			//6 connexions
			for (int j = 1;j <= 6;j++)
			{
				MoveDir Dir = (MoveDir)j;
				bool IsConnect = Tile.Connections.IsConnected(Dir);
				Line += IsConnect ? "1" : "0";
				if (j != 6)
					Line += ",";
			}
			Line += ");";
			Line += "\n";
			CreateLog += Line;
			if (Tile.IsStar)
			{
				mx = Tile.PosX;
				my = Tile.PosY;
			}
		}
		CreateLog += "SetMainStart(" + mx + "," + my + ");";
		CreateLog += "\n";
		Debug.Log(CreateLog);
	}
	#endregion
	#region History
	void UpdateAfterRestoreState()
	{
		// After a snapshot has been written into Cells, each tile's PosX/PosY is re-read from the
		// cell holding it, the transforms are moved to match, and the win and energy state are
		// recomputed.
		for (int x = 0;x < CellNumX;x++)
		{
			for (int y = 0;y < CellNumY;y++)
			{
				TileScript Tile = Cells[x][y];
				if (Tile != null)
				{
					Tile.PosX = x;
					Tile.PosY = y;
				}
			}
		}
		UpdateTileBasicPos();
		HaveWon = false;
		NeedUpdateEnergy = true;
	}
	public void Undo()
	{
		// Pops the newest snapshot, taken in DragBehavior just before a committed move, and
		// applies it; nothing happens with empty history or before Start has finished.
		if (!IsInit || History.Count == 0)
			return;
		int LastIndex = History.Count-1;
		SaveState Last = History[LastIndex];
		History.RemoveAt(LastIndex);
		Last.RestoreState(Cells);
		UpdateAfterRestoreState();
	}
	//Reset current level
	public void ResetAll()
	{
		if (!IsInit)
			return;
		// History is cleared because its snapshots describe moves made after CurrentSave.
		History.Clear();
		CurrentSave.RestoreState(Cells);
		UpdateAfterRestoreState();
	}
	//Dev purpose : Restore saved solution
	public void ViewSolution()
	{
		if (!IsInit)
			return;
		// Shows the pre-scramble layout and drops history, so Undo cannot step back across the
		// jump.
		History.Clear();
		SolutionSave.RestoreState(Cells);
		UpdateAfterRestoreState();
	}
	#endregion
	public MoveDir InverseDir(MoveDir Dir)
	{
		// Returns the opposite hex direction, such as Left for Right or RDown for LTop; None or
		// any other value gives None.
		if (Dir == MoveDir.Left)
			return MoveDir.Right;
		else if (Dir == MoveDir.Right)
			return MoveDir.Left;
		else if (Dir == MoveDir.LTop)
			return MoveDir.RDown;
		else if (Dir == MoveDir.RTop)
			return MoveDir.LDown;
		else if (Dir == MoveDir.LDown)
			return MoveDir.RTop;
		else if (Dir == MoveDir.RDown)
			return MoveDir.LTop;
		return MoveDir.None;
	}
	void AutoAddSprites2(int StartX,int StartY,int Loop)
	{
		// Grows a random tree of tiles. Pending cells are picked at random from a frontier, each
		// new tile is linked both ways to the tile that queued it, and its empty neighbours join
		// the frontier unless they are already queued. BuildSize counts processed cells, so with
		// Loop = 7 growth stops after 6 tiles, or earlier if the frontier empties.
		int BuildSize = 0;
		List<TileConstruct> Constructs = new List<TileConstruct>();
		Constructs.Add(new TileConstruct(StartX,StartY,MoveDir.None));
		//Fill the futur grid
		while (Constructs.Count != 0)
		{
			int Index = UnityEngine.Random.Range(0,Constructs.Count-1);
			TileConstruct TC = Constructs[Index];
			Constructs.RemoveAt(Index);
			TileScript Added = AddSprite(TC.PosX,TC.PosY,new GraphConnect());
			BuildSize++;
			//There is an entrance connect : it must be added by the caller
			//so add a connection in the caller direction and in our tile
			if (Added != null && TC.AddDir != MoveDir.None)
			{
				// AddDir points from the caller to this cell, so its inverse leads back; linking
				// both sides keeps the pair mutually connected, which energy and movement both
				// require.
				MoveDir CallerDir = InverseDir(TC.AddDir);
				TileScript CallerTile = GetNeight(TC.PosX,TC.PosY,CallerDir);
				if (CallerTile != null)
				{
					Added.Connections.SetConnect(CallerDir,true);
					CallerTile.Connections.SetConnect(TC.AddDir,true);
				}
			}
			//if there any neighbour that is empty,add a request to add a tile
			for (int i = 1;i <= 6;i++)
			{
				MoveDir Dir = (MoveDir)i;
				int NewPosX = 0;
				int NewPosY = 0;
				if (GetMoveNewPos(TC.PosX,TC.PosY,Dir,ref NewPosX,ref NewPosY) && Cells[NewPosX][NewPosY] == null)
				{
					bool BypassAdd = false;
					// Cells already in the frontier are skipped, so no cell is ever queued twice.
					for (int j = 0;j < Constructs.Count;j++)
					{
						if (Constructs[j].PosX == NewPosX && Constructs[j].PosY == NewPosY)
						{
							BypassAdd = true;
							break;
						}
					}
					if (!BypassAdd)
						Constructs.Add(new TileConstruct(NewPosX,NewPosY,Dir));
				}
			}
			if (BuildSize >= Loop-1)
				break;
		}
	}
	//start X,Y,and add random neighbor around until we have place
	void AutoAddSprites(int StartX,int StartY,int Loop)
	{
		// Random walk: up to 100 tries pick a direction from the current end, and an empty in-grid
		// cell gets a new tile linked to the previous one and becomes the new end. The result is a
		// single chain that stops after Loop-1 additions.
		int PreviousX = StartX;
		int PreviousY = StartY;
		TileScript Previous = AddSprite(PreviousX,PreviousY,new GraphConnect());
		if (Previous == null)
			return;
		int BuildSize = 0;
		int Try = 100;
		for (int i = 0; i < Try;i++)
		{
			MoveDir Dir = (MoveDir)UnityEngine.Random.Range(1,7);
			int PosX = PreviousX;
			int PosY = PreviousY;
			TileScript Neighbor = GetNeight(PreviousX,PreviousY,Dir,ref PosX,ref PosY);
			// When the step would leave the grid, GetNeight leaves PosX/PosY on the current cell,
			// so AddSprite finds it occupied and returns null, and the try is spent.
			if (Neighbor == null && !IsOutside(PosX,PosY))
			{
				TileScript NewTile = AddSprite(PosX,PosY,new GraphConnect());
				if (NewTile != null)
				{
					NewTile.Connections.SetConnect(InverseDir(Dir),true);
					Previous.Connections.SetConnect(Dir,true);
					Previous = NewTile;
					PreviousX = PosX;
					PreviousY = PosY;
					BuildSize++;
				}
			}
			if (BuildSize >= Loop-1)
				break;
		}
	}
	
	void CrankConnections(float WantConnectPercentage)
	{
		// Adds extra links on top of the tree. Each neighbouring pair is visited once, from the
		// tile earlier in row-major order (smaller Y, or same Y and smaller X), and linked on both
		// sides with probability WantConnectPercentage. At 1 every adjacent pair becomes
		// connected; existing links are never removed.
		for (int i = 0;i < Sprites.Count ; ++i)
		{
			TileScript Tile = Sprites[i];
			int X = Tile.PosX;
			int Y = Tile.PosY;
			for (int j = 1;j <= 6;j++)
			{
				int OutX = X;
				int OutY = Y;
				MoveDir Dir = (MoveDir)j;
				TileScript NewNeight = GetNeight(X,Y,Dir,ref OutX,ref OutY);
				if (NewNeight != null && (Y < OutY || (Y == OutY && X < OutX)))
				{
					//Selection percentage : 4/6 more connector, 2/6 more disconnector
					//So percentage 0.5
					if (UnityEngine.Random.Range(0f,1f) < WantConnectPercentage)
					{						
						NewNeight.Connections.SetConnect(InverseDir(Dir),true);
						Tile.Connections.SetConnect(Dir,true);
					}
				}
			}
		}
	}
	Vector2 GetMoveDir(Vector3 StartPos,Vector3 GoalPos) 
	{
		// World-space vector from StartPos to GoalPos with z dropped; callers normalize it before
		// use.
		Vector3 DirsVector3 = GoalPos - StartPos;
		return new Vector2(DirsVector3.x,DirsVector3.y);
	}
	public void WantScramble()
	{
		// Scrambles the current layout with 500 moves and makes the result the new reset point,
		// leaving SolutionSave as it was.
		ScrambleTest(500);
		CurrentSave = new SaveState(Cells);
		HaveWon = false;
		NeedUpdateEnergy = true;
	}
	void ScrambleTest(int Loops)
	{
		// History is cleared, since the old snapshots no longer lead to this layout.
		History.Clear();
		List<TileScript> TilesAffected = new List<TileScript>();
		//Select Star tile and set default configuration
		for (int i = 0;i < Sprites.Count ; ++i)
		{
			// Only star tiles are collected as movers. Each star is forced energized with all six
			// connections set, so MoveTile accepts it and it can grab any connected neighbour;
			// UpdateEnergySprites later narrows its links to what the neighbours offer.
			TileScript Tile = Sprites[i];
			if (Tile.IsStar)
			{
				TilesAffected.Add(Tile);
				Tile.IsEnergy = true;
				for (int j = 1;j <= 6;j++)
				{
					Tile.Connections.SetConnect((MoveDir)j,true);
				}
			}
		}
		//Get the star locations
		float MaxDist = Mathf.Sqrt(CellNumX*CellNumX);
		Vector3 MainStarPos = CalcSpritePosition(CellNumX/2,CellNumY/2);
		//Loops for that
		for (int loop = Loops ; loop > 0;loop--)
		{
			int RandomIndex = UnityEngine.Random.Range(0,TilesAffected.Count-1);
			TileScript RandomSprite = TilesAffected[RandomIndex];
			Vector3 RandomPos = CalcSpritePosition(RandomSprite.PosX,RandomSprite.PosY);
			Vector2 dir = GetMoveDir(RandomPos,MainStarPos);
			//If we are near the center, prefer to arange from edge (otherwise we get random)
			//If we are far, give more random arrangements
			if (UnityEngine.Random.Range(0f,1f) < 1.7f*dir.magnitude/MaxDist)
			{
				dir.Normalize();
				RequestMoveTile(RandomSprite,dir,false);
			}
			else if (UnityEngine.Random.Range(0f,1f) > 0.7f)
			{
				//Switch to a random other tile
				int RandomIndex2 = UnityEngine.Random.Range(0,Sprites.Count-1);
				TileScript DestSprite = Sprites[RandomIndex2];
				if (RandomSprite != DestSprite )
				{
					Vector3 DestPos = CalcSpritePosition(DestSprite.PosX,DestSprite.PosY);
					dir = GetMoveDir(RandomPos,DestPos);
					dir.Normalize();
					//Inverser
					if (UnityEngine.Random.Range(0f,1f) > 0.7f)
					{
						dir = -dir;
						
					}
					RequestMoveTile(RandomSprite,dir,false);
				}
			}else{
				//Totally random
				MoveDir Dir = (MoveDir)UnityEngine.Random.Range(1,7);
				MoveTile(RandomSprite,Dir,false);
			}
			// Energy is recomputed after each step because MoveTile refuses tiles that are not
			// energized, so the next move must see current energy.
			if (NeedUpdateEnergy)
				UpdateEnergySprites();
		}
	}
	Sprite FindGraph(GraphConnect GC , int x,int y,ref bool MirrorX , ref bool MirrorY)
	{
		// Maps a tile's connection pattern to GraphSprites[column][row] plus mirror flags. The row
		// (Index) follows the count of set entries of G: 3 for 0 to 2, 2 for 3, 1 for 4 and 5, and
		// 0 for 6. The column (CurrentIndex) and the flips pick the shape, with a to f standing
		// for entries 1 to 6; the x and y arguments are not read.
		int CurrentIndex = 2;
		int Index = 0;
		
		int NbSet = 0;
		for (int i = 0;i < 7;i++)
			NbSet += GC.G[i] ? 1 : 0;
		
		bool a = GC.G[1];
		bool b = GC.G[2];
		bool c = GC.G[3];
		bool d = GC.G[4];
		bool e = GC.G[5];
		bool f = GC.G[6];
		
		//Star above
		if (NbSet == 0)
		{
			;
		}
		else if (NbSet == 1)
		{
			Index = 3;
			//Take a corner if possible		
			if (a || b)
			{
				CurrentIndex = 0;
				if (b)
					MirrorX = true;
			}else{
				CurrentIndex = 1;
				if (d || f)
					MirrorX = true;
				if (e || f)
					MirrorY = true;
			}
		}
		else if (NbSet == 2)
		{
			Index = 3;
			if (a || b)
			{
				if (a && (c|| e) || b && (d || f))
				{
					CurrentIndex = 2;
					
				}else if (a && b){
					CurrentIndex = 4;
				}else{
					CurrentIndex = 3;
				}
				//Slit is horz
				if (e || f)
					MirrorY = true;
				if (b)
					MirrorX = true;
			}else{
				if ((c && d) || (e && f))
				{
					CurrentIndex = 5;
				}else if ((c && e) || (d && f)){
					CurrentIndex = 6;
				}else{
					CurrentIndex = 7;
				}
				if (d)
					MirrorX = true;
				if (f && !c)
					MirrorY = true;
			}
		}
		else if (NbSet == 3)
		{
			Index = 2;
			//Full star in the corner
			if (a)
			{
				if (b)
				{
					CurrentIndex = 1;
					MirrorX = d ? true : f;
					MirrorY = e ? true : f;
				}
				else if ((c && d) || (e && f)){
					CurrentIndex = 0;
					MirrorY = e;
				}else if ((c && f) || (e && d)){
					CurrentIndex = 2;
					MirrorY = e;
				}else if (c && e){
					CurrentIndex = 3;
				}else if (d){
					if (f)
						CurrentIndex = 5;
				}
				
			}else if (b)
			{
				MirrorX = true;
				if ((d && c) || (f && e))
				{
					CurrentIndex = 0;
					MirrorY = f;
				}
				else if ((d && e) || (f && c)){
					CurrentIndex = 2;
					MirrorY = f;
				}else if (d && f){
					CurrentIndex = 3;
				}else if (c){
					if (e)
						CurrentIndex = 5;
				}
			}else{
				CurrentIndex = 7;
				if (!c || !e)
					MirrorX = true;
				if (!c || !d)
					MirrorY = true;
			}
		}
		else if (NbSet == 4)
		{
			Index = 1;
			if (!a || !b)
			{
				if ( (!a && (!c || !e)) || (!b && (!d || !f)))
				{
					CurrentIndex = 2;
				}else if (!a && !b){
					CurrentIndex = 4;
				}else{
					CurrentIndex = 3;
				}
				if (!e || !f)
					MirrorY = true;
				if (!b)
					MirrorX = true;
			}else{
				if ((!c && !d) || (!e && !f))
				{
					CurrentIndex = 5;
				}else if ((!c && !e) || (!d && !f)){
					CurrentIndex = 6;
				}else{
					CurrentIndex = 7;
				}
				if (!d)
					MirrorX = true;
				if (!f)
				{
					if (c)
						MirrorY = true;
				}
			}
		}
		else if(NbSet == 5)
		{
			Index = 1;
			if (!a || !b)
			{
				CurrentIndex = 0;
				
				if (!b)
					MirrorX = true;
			}else{
				CurrentIndex = 1;
				if (!d || !f)
					MirrorX = true;
				if (!e || !f)
					MirrorY = true;
			}
		}
		else if (NbSet == 6)
		{
			CurrentIndex = 0;
			Index = 0;
		}
		
		return GraphSprites[CurrentIndex][Index];
		
	}
	GameObject CreateGraphSprite(GraphConnect GC, int x,int y)
	{
		//Find right graph route
		bool MirrorX = false;
		bool MirrorY = false;
		Sprite FoundSprite = FindGraph(GC,x,y , ref MirrorX, ref MirrorY);
		GameObject TailGraph = new GameObject("TileGraph_"+x+"_"+y);
		SpriteRenderer Rend = TailGraph.AddComponent("SpriteRenderer") as SpriteRenderer;
		Rend.sprite = FoundSprite;
		//Better with scale
		TailGraph.transform.localScale = new Vector3(MirrorX ? -1: 1,MirrorY ? -1: 1,1);
		return TailGraph;
	}
	void UpdateGraphSprite(TileScript Tile)
	{
		bool MirrorX = false;
		bool MirrorY = false;
		Sprite FoundSprite = FindGraph(Tile.Connections,Tile.PosX,Tile.PosY , ref MirrorX, ref MirrorY);
		Tile.TileGraphObj.transform.localScale = new Vector3(MirrorX ? -1: 1,MirrorY ? -1: 1,1);
		
		// Refreshes an existing graph object in place after a tile's connections change;
		// TileGraphObj must already exist, which BuildGraphSprites ensures.
		SpriteRenderer Rend = Tile.TileGraphObj.renderer as SpriteRenderer;
		Rend.sprite = FoundSprite;
	}
	public GameObject CreateStarPicture(TileScript Tile)
	{
		// Cuts the same 64-pixel cell as GraphSprites[1][0] and tints it green; a new Sprite is
		// created on each call.
		Rect r = new Rect(64,0,64,64);
		Sprite s = Sprite.Create(GraphTex,r , new Vector2(0.5f,0.5f),64);
		GameObject StarGraph = new GameObject("TileStar_"+Tile.PosX+"_"+Tile.PosY);
		SpriteRenderer Rend = StarGraph.AddComponent("SpriteRenderer") as SpriteRenderer;
		Rend.sprite = s;
		Rend.color = new Color(0.3f,1,0.3f);
		return StarGraph;
	}
	public GameObject CreateWarnPicture(TileScript Tile,int Index)
	{
		GameObject WarnGraph = new GameObject("TileWarn_"+Tile.PosX+"_"+Tile.PosY+"_"+Index);
		SpriteRenderer Rend = WarnGraph.AddComponent("SpriteRenderer") as SpriteRenderer;
		Rend.sprite = WarnSprite;
		return WarnGraph;
	}
	void BuildGraphSprites()
	{
		// Rebuilds the visuals for every tile: old children are destroyed and a graph sprite is
		// attached. Star tiles get a star overlay, while other tiles get six red warning overlays
		// stored in RedWarn[1..6] for UpdateEnergySprites to toggle.
		for (int x = 0;x < CellNumX;x ++)
		{
			for (int y = 0;y < CellNumY;y ++)
			{
				TileScript Tile = Cells[x][y];
				if (Tile != null)
				{
					//Remove crappy children for update
					for (int i = 0;i < Tile.transform.childCount;i++)
					{
						// Destroy takes effect at the end of the frame, so childCount stays stable
						// while this loop walks the children.
						Transform child = Tile.transform.GetChild(i);
						Destroy(child.gameObject);
					}
					GameObject TailGraph = CreateGraphSprite(Tile.Connections,x,y);
					TailGraph.transform.parent = Tile.TileObj.transform;
					TailGraph.transform.localPosition = new Vector3(0,0,-1);
					
					Tile.TileGraphObj = TailGraph.renderer as SpriteRenderer;
					
					//Create Star image
					if (Tile.IsStar)
					{
						GameObject TailGraphStar = CreateStarPicture(Tile);
						TailGraphStar.transform.parent = Tile.TileObj.transform;
						TailGraphStar.transform.localPosition = new Vector3(0,0,-2);
					}else{
						
						for (int i = 1;i <= 6;i++)
						{
							GameObject Warn = CreateWarnPicture(Tile,i);
							Warn.transform.parent = Tile.TileObj.transform;
							Warn.transform.localPosition = new Vector3(0,0,-2);
							Tile.RedWarn[i] = Warn;
							Quaternion LocRot = Warn.transform.localRotation;
							// Left keeps angle 0 and the others step by 60 degrees around the
							// hexagon; the negative z rotation turns each marker clockwise onto
							// its side.
							float Angle = 0;
							MoveDir Dir = (MoveDir)i;
							if (Dir == MoveDir.LTop)//Top Left
							{
								Angle = 60;
							}
							else if (Dir == MoveDir.RTop)//Top Right
							{
								Angle = 120;
							}
							else if (Dir == MoveDir.Right)//Right
							{
								Angle = 180;
							}
							else if (Dir == MoveDir.RDown)//Bot Right
							{
								Angle = 180+60;
							}
							else if (Dir == MoveDir.LDown)//Bot Left
							{
								Angle = 360-60;
							}
							LocRot.eulerAngles = new Vector3(0,0,-Angle);
							Warn.transform.localRotation = LocRot;
						}
					}
				}
			}
		}
	}
	void UpdateStartConnexions(TileScript Tile)
	{
		// A star's links are rebuilt to match its neighbours: a side is connected exactly when the
		// neighbour there has a link facing back, so a star always fits whatever touches it. The
		// graph sprite is then refreshed.
		for (int i = 1;i <= 6;i++)
		{
			MoveDir Dir = (MoveDir)i;
			MoveDir Inverse = InverseDir(Dir);
			Tile.Connections.SetConnect(Dir,false);
			TileScript Neight = GetNeight(Tile.PosX,Tile.PosY,Dir);
			if (Neight != null && Neight.Connections.G[(int)Inverse])
			{
				Tile.Connections.SetConnect(Dir,true);
			}
		}
		UpdateGraphSprite(Tile);
	}
	void UpdateEnergySprites()
	{
		// Clears every tile's energy, then runs a depth-first flood fill from the stars. A tile
		// becomes energized when reached and pushes each neighbour that shares a link from both
		// sides. A tile can be pushed twice, so the IsEnergy check on pop skips repeats.
		List<TileScript> StarPointList = new List<TileScript>();
		for (int i = 0;i < Sprites.Count ; i++)
		{
			TileScript Tile = Sprites[i];
			Tile.IsEnergy = false;
			if (Tile.IsStar)
			{
				StarPointList.Add(Tile);
				UpdateStartConnexions(Tile);
			}
		}
		//Calc all star points
		while (StarPointList.Count != 0)
		{
			TileScript StarPoint = StarPointList[StarPointList.Count-1];
			StarPointList.RemoveAt(StarPointList.Count-1);
			if (!StarPoint.IsEnergy)
			{
				StarPoint.IsEnergy = true;
				GraphConnect GC = StarPoint.Connections;
				for (int j = 1;j <= 6;j++)
				{
					MoveDir Dir = (MoveDir)j;
					if (GC.IsConnected(Dir))
					{
						//Neightboor found
						TileScript Neight1 = GetNeight(StarPoint.PosX,StarPoint.PosY,Dir);
						if (Neight1 != null && !Neight1.IsEnergy)
						{
							//It work also for our neightbor, for this direction ?
							GraphConnect GC2 = Neight1.Connections;
							if (GC2.IsConnected(InverseDir(Dir)))
							{
								StarPointList.Add(Neight1);
							}
						}
					}
				}
			}
		}
		// A warning on side Dir is shown only for an energized tile that has a link there with no
		// matching link back, including links that face an empty cell or the grid edge.
		for (int i = 0;i < Sprites.Count;i++)
		{
			TileScript Tile = Sprites[i];
			//Whatever energy or not, draw red link if there is energy and we have a cut
			GraphConnect GC = Tile.Connections;
			for (int j = 1; j <= 6; j++)
			{
				MoveDir Dir = (MoveDir)j;
				bool ConnectTile = GC.IsConnected(Dir);
				bool ConnectNeight = false;
				TileScript Neight = GetNeight(Tile.PosX,Tile.PosY,Dir);
				if (Neight != null )
				{
					//It work also for our neightbor, for this direction ?
					GraphConnect GC2 = Neight.Connections;
					MoveDir TestDir = InverseDir(Dir);
					ConnectNeight = GC2.IsConnected(TestDir);
				}
				if (Tile.RedWarn[(int)Dir] != null)
				{
					Tile.RedWarn[(int)Dir].SetActive((Tile.IsEnergy && ConnectTile && !ConnectNeight));
				}
			}
		}
		
	}
	public TileScript AddSprite(int x,int y,GraphConnect Connections)
	{
		// Returns null for an out-of-grid or occupied cell. Otherwise it creates the tile object
		// with sprite, collider and TileScript, registers it in both Sprites and Cells, and places
		// it with CalcSpritePosition; the GraphConnect passed in becomes the tile's own connection
		// object.
		if (x < 0 || x >= CellNumX || y < 0 || y >= CellNumY)
			return null;
		if (Cells[x][y] != null)
			return null;

		GameObject Container = new GameObject("Tile_"+x+"_"+y);
		SpriteRenderer Render = Container.AddComponent("SpriteRenderer") as SpriteRenderer;
		Render.sprite = MainSprite;
		CircleCollider2D Coll = Container.AddComponent("CircleCollider2D") as CircleCollider2D;
		// A radius of 0.44 keeps the colliders of neighbours, which are 0.9 apart, from touching.
		Coll.radius = 0.44f;
		TileScript Sprite = Container.AddComponent("TileScript") as TileScript;
		Sprite.MainScript = this;
		Sprite.TileObj = Container;
		Sprite.Connections = Connections;
		Sprite.PosX = x;
		Sprite.PosY = y;
		Sprite.transform.position = CalcSpritePosition(x,y);
		Sprites.Add(Sprite);
		Cells[x][y] = Sprite;
		return Sprite;
	}
	Vector3 CalcSpritePosition(int x, int y)
	{
		// Odd rows shift right by half a cell and rows go down the screen: cell (3,1) sits at x =
		// 3*0.9 + 0.45 = 3.15, y = -0.779.
		float OffsetX = y % 2 != 0 ? GridSize/2 : 0;
		Vector3 NewPos = new Vector3();
		NewPos.x = x*GridSize+OffsetX;
		NewPos.y = -y*GridSizeY;
		return NewPos;
	}
	bool AddBackSprite(int x,int y)
	{
		if (x < 0 || x >= CellNumX || y < 0 || y >= CellNumY)
			return false;
		GameObject Container = new GameObject("TileBack_"+x+"_"+y);
		SpriteRenderer Render = Container.AddComponent("SpriteRenderer") as SpriteRenderer;
		Render.sprite = MainSprite;
		Render.color = BackColor;
		Vector3 Pos = CalcSpritePosition(x,y);
		Pos.z = 1;
		Container.transform.position = Pos;
		return true;
	}
	public bool HasNeight(int x,int y,MoveDir Dir)
	{
		return (GetNeight(x,y,Dir) != null);
	}
	public bool IsAmongNeight(int x,int y,TileScript CurTile)
	{
		if (CurTile == null)
			return false;
		for (int i = 1;i <= 6;i++)
		{
			MoveDir Dir = (MoveDir)i;
			if (GetNeight(x,y,Dir) == CurTile)
			{
				return true;
			}
		}
		return false;
	}
	public TileScript GetNeight(int x,int y,MoveDir Dir)
	{
		int NewX = x;
		int NewY = y;
		if (!GetMoveNewPos(x,y,Dir,ref NewX,ref NewY))
			return null;
		return Cells[NewX][NewY];
	}
	public TileScript GetNeight(int x,int y,MoveDir Dir,ref int OutX,ref int OutY)
	{
		if (!GetMoveNewPos(x,y,Dir,ref OutX,ref OutY))
			return null;
		return Cells[OutX][OutY];
	}

	public bool IsOutside(int x, int y)
	{
		if (x < 0 || x >= CellNumX || y < 0 || y >= CellNumY)
			return true;
		return false;
	}
	/// <summary>
	/// Neighbour arithmetic for the offset grid, where diagonal steps change x depending on row
	/// parity. From even-row cell (3,2), RDown gives (3,3) and LDown gives (2,3); from odd-row cell
	/// (3,3), RDown gives (4,4) and LDown gives (3,4). It returns false and leaves OutX/OutY
	/// untouched for None, an unknown value or a step off the grid.
	/// </summary>
	public bool GetMoveNewPos(int x,int y,MoveDir Dir,ref int OutX,ref int OutY)
	{
		int NewX = x;
		int NewY = y;
		if (Dir == MoveDir.Left)
		{
			NewX--;
		}else if (Dir == MoveDir.Right){
			NewX++;
		}else if (Dir == MoveDir.RDown){
			NewX += y % 2 != 1 ? (0) : 1;
			NewY ++;
		}else if (Dir == MoveDir.RTop){
			NewX += y % 2 != 1 ? (0) : 1;
			NewY --;
		}else if (Dir == MoveDir.LDown){
			NewX -= y % 2 != 0 ? (0) : 1;
			NewY ++;
		}else if (Dir == MoveDir.LTop){
			NewX -= y % 2 != 0 ? (0) : 1;
			NewY --;
		}
		if (NewX == x && NewY == y)
		{
			return false;
		}
		if (IsOutside(NewX,NewY))
		{
			return false;
		}
		OutX = NewX;
		OutY = NewY;
		return true;
	}
	
	public bool GetMoveNewPos(TileScript Tile,MoveDir Dir,ref int OutX,ref int OutY)
	{
		return GetMoveNewPos(Tile.PosX,Tile.PosY,Dir,ref OutX,ref OutY);
	}
	/// <summary>
	/// True only when the target is inside the grid and empty; unlike MoveTile, it ignores energy
	/// and pushing.
	/// </summary>
	public bool CanMoveDir(TileScript Tile,MoveDir Dir)
	{
		int NewX = 0;
		int NewY = 0;
		if (!GetMoveNewPos(Tile,Dir,ref NewX,ref NewY))
			return false;
		if (Cells[NewX][NewY] != null)
			return false;//No-0o
		return true;
	}
	//JustPrepare:dry run before try to move,fill SpritesToMove by references
	public bool MoveTile(TileScript Tile,MoveDir Dir , bool JustPrepare)
	{
		//Check trymotion request
		if ( ! Tile.IsEnergy)
		{
			// Only energized tiles move, and a refused tile gets TriggerBlock.
			Tile.TriggerBlock();
			return false;
		}
		else if (Tile.TryMotionDir != MoveDir.None)
		{
			//Except if the tile is actualy requesting the same motion
			//in this case it means we are touching it by crossing another tile
			//so just skip
			if (Tile.TryMotionDir == Dir)
			{
				return true;
			}
			Tile.TriggerBlock();
			return false;
		}
		// TryMotionDir marks this tile as mid-move, which stops the mutual recursion below from
		// looping: a tile met again in the same direction reports success, and in another
		// direction the move fails.
		Tile.TryMotionDir = Dir;
		//Can be process a final move?
		int NewX = Tile.PosX;
		int NewY = Tile.PosY;
		if (!GetMoveNewPos(Tile,Dir,ref NewX,ref NewY))
		{
			Tile.TryMotionDir = MoveDir.None;
			Tile.TriggerBlock();
			return false;
		}
		GraphConnect Conn1 = Tile.Connections;
		// An occupied target must be linked to this tile on both facing sides and must itself move
		// the same way first, so a connected row is pushed as one unit; an unlinked tile in the
		// way blocks the move.
		TileScript Neight1 = Cells[NewX][NewY];
		if (Neight1 != null)
		{
			//It work also for our neightbor, for this direction ?
			GraphConnect Conn2 = Neight1.Connections;
			if (!Conn1.IsConnected(Dir) || !Conn2.IsConnected(InverseDir(Dir)) || !MoveTile(Neight1,Dir,JustPrepare))
			{
				Tile.TriggerBlock();
				Neight1.TriggerBlock();
				Tile.TryMotionDir = MoveDir.None;
				return false;
			}
		}
		
		//We need to loop by neightborn neightbor, to see if it work for the other neightbor also
		//Break the loop if the motion is not posible
		MoveDir Inverse = InverseDir(Dir);
		if( Conn1.IsConnected(Inverse) )
		{
			TileScript Neight2 = GetNeight(Tile.PosX,Tile.PosY,Inverse);
			if (Neight2 != null)
			{
				//It work also for our neightbor, for this direction ?
				GraphConnect Conn3 = Neight2.Connections;
				if (Conn3.IsConnected(Dir))
				{
					if (!MoveTile(Neight2,Dir,JustPrepare))
					{
						Tile.TriggerBlock();
						Neight2.TriggerBlock();
						Tile.TryMotionDir = MoveDir.None;
						return false;
					}
				}
			}
		}
		
		// A dry run only records the tile, while a real move updates Cells and the transform.
		if (JustPrepare)
		{
			//Add to the project list
			SpritesToMove.Add(Tile);
		}else
		{
			//Not the first time we see the tile,dont NULL the case
			if (Cells[Tile.PosX][Tile.PosY] == Tile)
				Cells[Tile.PosX][Tile.PosY] = null;
			// The old cell is cleared only if it still holds this tile, because the tile pulled
			// from behind moved first and may already occupy it. For example, when A at (2,0)
			// pulls B at (1,0) right, B writes itself into (2,0), so A must not null that cell
			// before taking (3,0).
			Cells[NewX][NewY] = Tile;
			Tile.PosX = NewX;
			Tile.PosY = NewY;
			Tile.transform.position = CalcSpritePosition(NewX,NewY);
			NeedUpdateEnergy = true;//Maybe sometime fragile to set it there
			
		}
		//This will become redundant in SpritesToMove but dont mind
		Tile.TryMotionDir = MoveDir.None;
		return true;
	}
	//This function will determine the nearest tile motion
	//to apply by vector analysis
	public bool RequestMoveTile(TileScript Tile,Vector2 DragDir , bool JustPrepare )
	{
		// Turns a roughly unit vector into one of six directions. A y component above 0.5 (more
		// than 30 degrees off horizontal) picks a diagonal from the signs of x and y; otherwise
		// the result is Left or Right. For (0.6, -0.8) this gives RDown, and a zero vector falls
		// to Left. Positive y maps to the Top directions because rows increase downward on screen.
		MoveDir Dir = MoveDir.Left;
		
		if (Mathf.Abs(DragDir.y) > 0.5f)
		{
			if (DragDir.x > 0)
			{
				if (DragDir.y > 0)
					Dir = MoveDir.RTop;//Up right
				else
					Dir = MoveDir.RDown;//Bot right
			}else{
				if (DragDir.y > 0)
					Dir = MoveDir.LTop;//Up left
				else
					Dir = MoveDir.LDown;//Bot left
			}
		}else{
			if (DragDir.x > 0)
			{
				Dir = MoveDir.Right;
			}else{
				Dir = MoveDir.Left;
			}
		}
		//Request now
		return MoveTile(Tile,Dir,JustPrepare);
	}
	
	void DragBehavior()
	{
		// Finds the cell centre nearest the cursor (within 64 units) and flags it for hover if it
		// is energized. The tile there is grabbed on the press edge, its move is previewed with a
		// dry run, and a real move is committed once the nearest cell is no longer the dragged
		// tile's cell.
		Vector3 MousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		MousePos.z = 0;
		Vector2 WorldMouse = new Vector2(MousePos.x,MousePos.y);
		
		bool FoundNearest = false;
		int FNi = 0;
		int FNj = 0;
		float FNDistance = 64;
		//So will have Cells too,since cell contains sprites
		for (int i = 0;i < Cells.Count; i++)
		{
			for (int j = 0;j < Cells[i].Count; j++)
			{
				Vector3 BasePos = CalcSpritePosition(i,j);
				BasePos.z = 0;
				float Distance = Vector3.Distance(MousePos,BasePos);
				if (Distance < FNDistance){
					FoundNearest = true;
					FNi = i;
					FNj = j;
					FNDistance = Distance;
					LastNearestPos = new Vector2(BasePos.x,BasePos.y);
				}
			}
		}
		TileScript CurFounded = null;
		if (FoundNearest)
			CurFounded = Cells[FNi][FNj];
		
		//Reset overide graphics and init new overide
		if (PrevOverideTile != null && CurFounded != PrevOverideTile)
		{
			PrevOverideTile.IsMouseOver = false;
		}
		if (CurFounded != null && CurFounded.IsEnergy) 
			CurFounded.IsMouseOver = true;
		
		//Update drag by click
		bool IsMouseClick = Input.GetMouseButton(0);
		if ( IsMouseClick && !WasMouseClic ){
			DragTile = CurFounded;
			DragLastDir.Set(0,0);
		}
		if (!IsMouseClick)
			DragTile = null;

		// Tiles offset by the last step's preview are put back on their cells before a new preview
		// is computed.
		if (SpritesToMove.Count != 0)
		{
			for (int i = 0;i < SpritesToMove.Count; i++) 
			{
				TileScript Tile = SpritesToMove[i];
				if (Tile != null)
					Tile.transform.position = CalcSpritePosition(Tile.PosX,Tile.PosY);
			}
			SpritesToMove.Clear();
		}

		if (DragTile != null)
		{
			Vector2 Drag2D = WorldMouse - LastNearestPos; 
			Vector2 Dir2D = Drag2D.normalized;
			//apply fixed vecotr offset to move more in scale
			Vector2 Appli2D = new Vector2();
			// Diagonal drags are projected onto TwistDir and given the drag's quadrant, so the
			// preview slides along the hex diagonal; horizontal drags keep only the x component.
			if (Mathf.Abs(Dir2D.y) > 0.5f)
			{
				float Scale = Vector2.Dot(Drag2D,TwistDir);
				Appli2D.x = Scale*TwistDir.x*Mathf.Sign(Drag2D.x)*Mathf.Sign(Drag2D.y);
				Appli2D.y = Scale*TwistDir.y;
			}else{
				Appli2D.x = Drag2D.x;
			}
			
			float Dragity = Drag2D.magnitude;
			// The preview starts only once the cursor is 0.1 units from the nearest cell centre;
			// the dry run fills SpritesToMove with every tile the move would carry.
			if (Dragity > 0.1)
			{
				bool CanMove = RequestMoveTile(DragTile,Dir2D , true);
				if (CanMove)
				{
					Vector3 NewPos = new Vector3();
					for (int i = 0;i < SpritesToMove.Count ; i++)
					{
						TileScript Tile = SpritesToMove[i];
						NewPos = CalcSpritePosition(Tile.PosX,Tile.PosY);
						NewPos.x += Appli2D.x;
						NewPos.y += Appli2D.y;
						Tile.transform.position = NewPos;
					}
				}
			}
			
			if (FoundNearest && DragTile != CurFounded)
			{
				Vector3 From = CalcSpritePosition(DragTile.PosX,DragTile.PosY);
				Vector3 To = CalcSpritePosition(FNi,FNj);
				Vector2 WantedDir = new Vector2(To.x-From.x,To.y-From.y);
				WantedDir.Normalize();
				
				// The snapshot is taken before the real move and kept only if the move succeeds;
				// history keeps the latest 30 by dropping the oldest.
				SaveState WantSave = new SaveState(Cells);
				bool IsMove = RequestMoveTile(DragTile,WantedDir , false );
				if (IsMove)
				{
					History.Add(WantSave);
					if (History.Count > 30)
						History.RemoveAt(0);
				}
				// A refused move ends the drag and zeroes the offset, so previewed tiles return to
				// their cells.
				if (!IsMove)
				{
					DragTile = null;
					Appli2D.x = 0;
					Appli2D.y = 0;
				}
				Vector3 NewPos = new Vector3();
				for (int i = 0;i < SpritesToMove.Count ; i++)
				{
					TileScript Tile = SpritesToMove[i];
					NewPos = CalcSpritePosition(Tile.PosX,Tile.PosY);
					NewPos.x += Appli2D.x;
					NewPos.y += Appli2D.y;
					Tile.transform.position = NewPos;
				}
				
			}
			
			DragLastDir.Set(Dir2D.x,Dir2D.y);
			
		}
		
		WasMouseClic = IsMouseClick;
		PrevOverideTile = CurFounded;
	}
	
	private void TestVictoryConditions()
	{
		// A win needs every tile energized and every side consistent: no link may face an empty
		// cell or the grid edge, and between neighbours both sides must be linked or both
		// unlinked. The win sound plays only on the step where HaveWon first turns true.
		bool HasWinConditions = true;
		//First test, all tiles are energized
		for (int i = 0;i < Sprites.Count; i++)
		{
			if (!Sprites[i].IsEnergy)
			{
				HasWinConditions = false;
				break;
			}
		}
		if (HasWinConditions)
		{			
			//Second test, all connexion are exact and no more
			for (int i = 0;i < Sprites.Count; i++)
			{
				TileScript Tile = Sprites[i];
				for (int j = 1; j <= 6; j++)
				{
					MoveDir Dir = (MoveDir)j;
					TileScript Neight = GetNeight(Tile.PosX,Tile.PosY,Dir);
					if (Neight == null)
					{
						//No neighbour : a connection here is a cut
						if (Tile.Connections.G[(int)Dir])
						{
							HasWinConditions = false;
							break;
						}
					}else{
						//Compare connexion
						MoveDir InverseDir = this.InverseDir(Dir);
						bool Conn1 = Tile.Connections.G[(int)Dir];
						bool Conn2 = Neight.Connections.G[(int)InverseDir];
						if (Conn1 != Conn2)
						{
							HasWinConditions = false;
							break;
						}
					}
				}
				if (!HasWinConditions){break;}
			}
		}
		if (HasWinConditions)
		{	
			if (!HaveWon)
				SoundPuzzleWin.audio.Play();
			HaveWon = true;
		}
	}
	
	private void UpdateTileBasicPos()
	{
		// Snaps each tile's transform to its grid cell, dropping any preview offset.
		for (int i = 0;i < Sprites.Count;i++)
		{
			TileScript Tile = Sprites[i];
			//Update position by sprites
			Tile.transform.position = CalcSpritePosition(Tile.PosX,Tile.PosY);
		}
	}
	
	void FixedUpdate ()
	{
		if (!IsInit || IsInHelp)
			return;
		// After a win, TimeBlackScreen drops by half the fixed step each step, so from 1 it
		// reaches 0 in 2 seconds while the quad's alpha rises from 0 to 1; during play it is reset
		// to 1 each step.
		TimeBlackScreen -= Time.fixedDeltaTime/2;
		if (TimeBlackScreen < 0)
			TimeBlackScreen = 0;
		if (!HaveWon)
		{
			DragBehavior();
			TimeBlackScreen = 1;
			BlackQuad.gameObject.SetActive(false);
		}else{
			if (PrevOverideTile != null)
			{
				PrevOverideTile.IsMouseOver = false;
				PrevOverideTile = null;
			}
			UpdateTileBasicPos();
			BlackQuad.gameObject.SetActive(true);
			SpriteRenderer Rend = BlackQuad.renderer as SpriteRenderer;
			Color RendColor = Rend.color;
			RendColor.a = 1-TimeBlackScreen;
			Rend.color = RendColor;
		}
		if (Time.fixedTime > ResetTime + 0.1f)
		{
			ResetTime = Time.fixedTime;
			ResetNum ++;
		}
		// Energy is refreshed before the ticks and the victory test, so both see the current
		// state.
		if (NeedUpdateEnergy)
			UpdateEnergySprites();
		for (int i = 0 ; i < Sprites.Count;i++)
		{
			Sprites[i].Tick();
		}
		TestVictoryConditions();
	}
}
