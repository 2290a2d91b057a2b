/*
 * Builds the sixteen hand-made levels by placing sprites on the shared TileMap. LoadLevel matches
 * the requested number against a running counter, and each matching block adds its sprites, sets
 * the start cell and returns true. Each sprite is a cell position plus six 0/1 flags that
 * AddSprite turns into a GraphConnect. Coordinates across the table run from 0 to 7 on both axes.
 */
using System;
using Random = UnityEngine.Random;

public class Levels{
	
	public TileMap MainMap;
	
	public Levels(TileMap InMainMap){
		MainMap = InMainMap;
	}
	
	/// <summary>
	/// Flags follow GraphConnect's order Left, Right, LTop, RTop, LDown, RDown, and any nonzero
	/// value counts as connected. For example (3, 3, 0,0,0,0,0,1) places a sprite at (3, 3) open
	/// only toward RDown.
	/// </summary>
	private void AddSprite(int x, int y, int g0, int g1, int g2, int g3, int g4, int g5)
	{
		MainMap.AddSprite(x, y, new GraphConnect(g0, g1, g2, g3, g4, g5));
	}
	
	/// <summary>
	/// In every level below, the start is the cell of the first sprite added.
	/// </summary>
	private void SetMainStart(int x, int y)
	{
		MainMap.SetMainStart(x, y);
	}
	
	/// <summary>
	/// Index is 1-based: i starts at 1, and each test compares against the old value before i++
	/// raises it, so the first block is level 1 and the sixteenth is level 16. Inserting or moving
	/// a block renumbers every level after it.
	/// </summary>
	public bool LoadLevel(int Index)
	{
		int i = 1;
		
		if(Index == i++)
		{
			// Level 1 has four sprites; the trailing numbers give add order, and the start sprite
			// has no connections.
			AddSprite(6, 4, 0, 0, 0,  0,  0,  0 ); // 00
			AddSprite(3, 3, 0, 0, 0,  0,  0,  1 ); // 01
			AddSprite(3, 4, 0, 1, 0,  0,  0,  0 ); // 02
			AddSprite(4, 5, 0, 0, 1,  0,  0,  0 ); // 03
			
			SetMainStart(6, 4);
			
			return true;		
		}
		// Level 2 has seven sprites, starting from an unconnected sprite at (5, 1).
		if(Index == i++)
		{
			AddSprite(5, 1, 0, 0, 0, 0, 0, 0); // 00
			AddSprite(3, 4, 0, 1, 0, 0, 0, 0); // 01
			AddSprite(3, 6, 0, 0, 0, 1, 0, 1); // 02
			AddSprite(5, 4, 1, 1, 0, 0, 0, 0); // 03
			AddSprite(3, 2, 0, 0, 0, 0, 0, 1); // 04
			AddSprite(6, 4, 1, 0, 0, 0, 0, 0); // 05
			AddSprite(4, 6, 0, 0, 1, 0, 0, 0); // 06
			
			SetMainStart(5, 1);	
			
			return true;		
		}
		// Level 3 has four sprites, but its start at (4, 4) is open Left, LTop and RDown.
		if(Index == i++)
		{
			AddSprite(4, 4, 1, 0, 1, 0, 0, 1); // 00
			AddSprite(3, 3, 0, 0, 0, 0, 0, 1); // 01
			AddSprite(3, 4, 0, 1, 0, 0, 0, 1); // 02
			AddSprite(4, 5, 0, 0, 1, 1, 0, 0); // 03
			
			SetMainStart(4,4);	
			
			return true;		
		}
		// Level 4 has five sprites and an unconnected start at (5, 4).
		if(Index == i++)
		{
			AddSprite(5, 4, 0, 0, 0, 0, 0, 0); // 00
			AddSprite(3, 4, 0, 0, 0, 1, 0, 1); // 01
			AddSprite(4, 5, 0, 0, 1, 0, 0, 0); // 02
			AddSprite(3, 5, 0, 1, 0, 0, 1, 0); // 03
			AddSprite(5, 2, 1, 0, 0, 0, 0, 0); // 04
			
			SetMainStart(5, 4);	
			
			return true;		
		}
		// Level 5 has ten sprites; (3, 0) shows that row 0 is a valid cell.
		if(Index == i++)
		{
			AddSprite(2, 2, 0, 0, 0, 0, 0, 0); // 00
			AddSprite(3, 3, 0, 0, 1, 0, 0, 1); // 01
			AddSprite(3, 2, 0, 0, 1, 0, 0, 1); // 02
			AddSprite(4, 4, 1, 1, 0, 0, 0, 1); // 03
			AddSprite(6, 4, 1, 0, 0, 0, 0, 1); // 04
			AddSprite(2, 4, 0, 1, 0, 0, 0, 0); // 05
			AddSprite(2, 1, 0, 0, 0, 1, 0, 1); // 06
			AddSprite(6, 5, 1, 0, 1, 0, 0, 0); // 07
			AddSprite(3, 0, 0, 0, 0, 0, 1, 0); // 08
			AddSprite(6, 6, 0, 1, 1, 0, 0, 0); // 09
			
			SetMainStart(2, 2);
			
			return true;			
		}		
		// Level 6 has nine sprites and starts on the unconnected sprite at (4, 0).
		if(Index == i++)
		{
			AddSprite(4, 0, 0, 0, 0, 0, 0, 0); // 00
			AddSprite(3, 5, 0, 0, 0, 1, 1, 1); // 01
			AddSprite(3, 6, 0, 1, 0, 1, 1, 1); // 02
			AddSprite(2, 7, 0, 0, 0, 1, 0, 0); // 03
			AddSprite(4, 6, 1, 0, 1, 0, 0, 0); // 04
			AddSprite(3, 2, 0, 0, 1, 0, 0, 1); // 05
			AddSprite(2, 1, 0, 0, 0, 0, 0, 1); // 06
			AddSprite(3, 7, 0, 0, 1, 0, 0, 0); // 07
			AddSprite(3, 4, 1, 0, 0, 0, 0, 0); // 08

			SetMainStart(4, 0);
			
			return true;	
		}
		// Level 7 has eleven sprites; the start at (3, 4) is open only to the Left.
		if(Index == i++)
		{
			AddSprite(3, 4, 1, 0, 0, 0, 0, 0); // 00
			AddSprite(2, 4, 1, 1, 0, 0, 0, 0); // 01
			AddSprite(4, 5, 0, 0, 1, 0, 1, 1); // 02
			AddSprite(4, 6, 0, 1, 0, 1, 1, 0); // 03
			AddSprite(1, 4, 0, 1, 0, 0, 0, 0); // 04
			AddSprite(5, 6, 1, 0, 1, 0, 0, 1); // 05
			AddSprite(5, 2, 0, 0, 1, 0, 1, 0); // 06
			AddSprite(3, 7, 0, 0, 0, 1, 0, 0); // 07
			AddSprite(5, 7, 0, 0, 1, 0, 0, 0); // 08
			AddSprite(3, 1, 1, 0, 0, 0, 0, 1); // 09
			AddSprite(1, 2, 0, 1, 0, 0, 0, 0); // 10

			SetMainStart(3, 4);
			
			return true;	
		}
		// Level 8 has nine sprites, including one at x = 7, the largest column used.
		if(Index == i++)
		{
			AddSprite(4, 4, 0, 0, 0, 0, 0, 0); // 00
			AddSprite(7, 4, 1, 0, 0, 1, 0, 0); // 01
			AddSprite(2, 1, 0, 0, 1, 0, 0, 1); // 02
			AddSprite(2, 7, 0, 0, 0, 1, 0, 0); // 03
			AddSprite(5, 5, 0, 0, 1, 0, 1, 1); // 04
			AddSprite(2, 0, 0, 0, 0, 0, 0, 1); // 05
			AddSprite(4, 7, 0, 0, 0, 1, 0, 0); // 06
			AddSprite(5, 7, 0, 0, 1, 0, 0, 0); // 07
			AddSprite(6, 2, 0, 0, 0, 0, 1, 0); // 08

			SetMainStart(4, 4);
			
			return true;	
		}
		// Level 9 has fourteen sprites; the start at (3, 5) is open Left and RDown.
		if(Index == i++)
		{
			AddSprite(3, 5, 1, 0, 0, 0, 0, 1); // 00
			AddSprite(3, 3, 0, 0, 1, 0, 1, 1); // 01
			AddSprite(2, 4, 0, 1, 0, 1, 1, 1); // 02
			AddSprite(3, 2, 1, 0, 0, 1, 0, 1); // 03
			AddSprite(2, 5, 1, 1, 0, 1, 0, 0); // 04
			AddSprite(4, 6, 1, 0, 1, 1, 0, 0); // 05
			AddSprite(4, 4, 1, 0, 0, 0, 0, 0); // 06
			AddSprite(1, 5, 0, 1, 1, 0, 0, 0); // 07
			AddSprite(2, 2, 0, 1, 1, 0, 1, 0); // 08
			AddSprite(1, 1, 0, 0, 0, 0, 0, 1); // 09
			AddSprite(1, 3, 0, 0, 0, 1, 1, 0); // 10
			AddSprite(1, 4, 0, 0, 0, 1, 0, 1); // 11
			AddSprite(3, 1, 0, 0, 0, 0, 1, 0); // 12
			AddSprite(4, 5, 0, 0, 1, 0, 0, 0); // 13

			SetMainStart(3, 5);
			
			return true;
		}
		// Level 10 also has fourteen sprites, starting at (3, 4), which is open Right and RDown.
		if(Index == i++)
		{
			AddSprite(3, 4, 0, 1, 0, 0, 0, 1); // 00
			AddSprite(4, 4, 1, 1, 0, 1, 1, 1); // 01
			AddSprite(3, 3, 0, 1, 0, 0, 0, 1); // 02
			AddSprite(3, 6, 0, 0, 0, 1, 1, 1); // 03
			AddSprite(4, 3, 0, 1, 0, 1, 1, 1); // 04
			AddSprite(3, 5, 1, 1, 1, 1, 1, 0); // 05
			AddSprite(5, 4, 1, 0, 1, 1, 0, 0); // 06
			AddSprite(6, 2, 1, 0, 1, 0, 0, 0); // 07
			AddSprite(3, 7, 0, 0, 1, 1, 0, 0); // 08
			AddSprite(7, 6, 1, 0, 1, 0, 0, 0); // 09
			AddSprite(5, 3, 1, 0, 1, 0, 1, 0); // 10
			AddSprite(2, 7, 0, 1, 0, 1, 0, 1); // 11
			AddSprite(5, 2, 0, 0, 0, 0, 1, 1); // 12
			AddSprite(4, 5, 0, 0, 1, 0, 1, 1); // 13

			SetMainStart(3, 4);
			
			return true;
		}
		// Level 11 has nine sprites and an unconnected start at (2, 5).
		if(Index == i++)
		{
			AddSprite(2, 5, 0, 0, 0, 0, 0, 0); // 00
			AddSprite(3, 5, 0, 0, 1, 1, 0, 1); // 01
			AddSprite(6, 4, 1, 0, 0, 1, 0, 1); // 02
			AddSprite(4, 6, 0, 0, 1, 0, 1, 0); // 03
			AddSprite(3, 3, 1, 1, 0, 0, 0, 1); // 04
			AddSprite(5, 3, 0, 0, 0, 0, 1, 0); // 05
			AddSprite(3, 4, 0, 1, 0, 0, 0, 0); // 06
			AddSprite(4, 3, 0, 0, 1, 0, 0, 0); // 07
			AddSprite(3, 7, 0, 0, 0, 1, 0, 0); // 08

			SetMainStart(2, 5);
			
			return true;	
		}
		// Level 12 has twenty-three sprites, the most of any level; its start at (3, 4) is open
		// Right and LTop.
		if(Index == i++)
		{
			AddSprite(3, 4, 0, 1, 1, 0, 0, 0); // 00
			AddSprite(2, 3, 1, 1, 0, 1, 0, 1); // 01
			AddSprite(5, 2, 1, 1, 1, 0, 1, 1); // 02
			AddSprite(5, 4, 1, 1, 0, 1, 0, 1); // 03
			AddSprite(2, 5, 1, 1, 1, 0, 1, 0); // 04
			AddSprite(4, 4, 1, 1, 1, 0, 1, 0); // 05
			AddSprite(1, 5, 1, 1, 0, 0, 0, 1); // 06
			AddSprite(0, 5, 0, 1, 0, 0, 1, 0); // 07
			AddSprite(5, 5, 1, 0, 1, 1, 0, 0); // 08
			AddSprite(1, 3, 0, 1, 1, 0, 1, 0); // 09
			AddSprite(4, 6, 0, 0, 1, 1, 0, 0); // 10
			AddSprite(7, 4, 1, 0, 1, 1, 1, 0); // 11
			AddSprite(3, 2, 0, 0, 0, 0, 1, 1); // 12
			AddSprite(5, 3, 1, 0, 0, 0, 1, 0); // 13
			AddSprite(2, 4, 0, 0, 0, 1, 0, 1); // 14
			AddSprite(2, 6, 0, 0, 1, 1, 0, 0); // 15
			AddSprite(2, 2, 0, 0, 1, 1, 0, 1); // 16
			AddSprite(0, 6, 0, 0, 0, 1, 0, 1); // 17
			AddSprite(6, 4, 1, 1, 1, 1, 0, 1); // 18
			AddSprite(2, 1, 1, 0, 0, 0, 1, 0); // 19
			AddSprite(0, 7, 0, 0, 1, 0, 0, 0); // 20
			AddSprite(1, 1, 0, 1, 0, 0, 0, 1); // 21
			AddSprite(4, 3, 1, 1, 0, 0, 1, 1); // 22
			

			SetMainStart(3, 4);
			
			return true;	
		}
		// Level 13 has sixteen sprites; the start at (2, 2) is open only toward RDown.
		if(Index == i++)
		{
			AddSprite(2, 2, 0, 0, 0, 0, 0, 1);
			AddSprite(5, 2, 0, 1, 1, 1, 1, 0);
			AddSprite(3, 3, 1, 1, 1, 1, 0, 1);
			AddSprite(3, 2, 0, 0, 1, 0, 0, 1);
			AddSprite(5, 3, 1, 0, 0, 0, 1, 1);
			AddSprite(2, 3, 0, 1, 1, 0, 0, 1);
			AddSprite(2, 5, 0, 1, 0, 0, 0, 0);
			AddSprite(4, 4, 1, 0, 1, 0, 1, 0);
			AddSprite(4, 6, 0, 0, 1, 1, 1, 0);
			AddSprite(5, 1, 1, 0, 0, 0, 1, 0);
			AddSprite(5, 4, 1, 1, 0, 1, 0, 0);
			AddSprite(2, 1, 1, 1, 0, 0, 0, 1);
			AddSprite(3, 7, 0, 0, 0, 1, 0, 0);
			AddSprite(6, 4, 1, 0, 1, 0, 0, 0);
			AddSprite(3, 4, 0, 1, 0, 0, 0, 1);
			AddSprite(2, 0, 0, 0, 0, 0, 0, 1);

			SetMainStart(2, 2);
			
			return true;	
		}
		// Level 14 has nineteen sprites; the start at (2, 5) is open Left, LTop and RTop.
		if(Index == i++)
		{
			AddSprite(2, 5, 1, 0, 1, 1, 0, 0);
			AddSprite(5, 2, 0, 0, 1, 0, 1, 1);
			AddSprite(5, 4, 1, 0, 1, 0, 0, 1);
			AddSprite(5, 5, 1, 1, 1, 0, 0, 1);
			AddSprite(3, 4, 1, 1, 0, 0, 1, 1);
			AddSprite(5, 6, 0, 0, 1, 1, 0, 1);
			AddSprite(4, 4, 1, 1, 1, 1, 1, 0);
			AddSprite(4, 2, 1, 0, 0, 0, 0, 1);
			AddSprite(2, 4, 1, 1, 1, 0, 0, 1);
			AddSprite(1, 5, 0, 1, 1, 1, 0, 1);
			AddSprite(4, 6, 0, 0, 1, 1, 0, 1);
			AddSprite(6, 5, 1, 1, 1, 0, 1, 0);
			AddSprite(5, 7, 0, 0, 1, 0, 0, 0);
			AddSprite(1, 4, 0, 1, 1, 1, 0, 0);
			AddSprite(1, 3, 1, 0, 0, 0, 1, 1);
			AddSprite(7, 5, 1, 0, 0, 0, 0, 0);
			AddSprite(3, 2, 0, 1, 0, 0, 0, 0);
			AddSprite(3, 7, 0, 0, 1, 0, 0, 0);
			AddSprite(0, 3, 0, 1, 0, 0, 0, 1);

			SetMainStart(2, 5);
			
			return true;
		}
		// Level 15 has fifteen sprites; the start at (3, 3) is open Left, Right and RTop.
		if(Index == i++)
		{
			AddSprite(3, 3, 1, 1, 0, 1, 0, 0);
			AddSprite(4, 2, 1, 1, 0, 1, 1, 1);
			AddSprite(2, 3, 1, 1, 0, 0, 0, 1);
			AddSprite(1, 3, 0, 1, 0, 0, 0, 0);
			AddSprite(4, 4, 0, 0, 0, 1, 1, 0);
			AddSprite(4, 3, 1, 1, 0, 1, 0, 0);
			AddSprite(6, 4, 1, 0, 1, 0, 0, 0);
			AddSprite(5, 2, 0, 1, 0, 0, 1, 0);
			AddSprite(3, 5, 1, 0, 0, 1, 1, 0);
			AddSprite(6, 2, 1, 0, 0, 0, 1, 1);
			AddSprite(4, 5, 0, 0, 1, 0, 0, 0);
			AddSprite(5, 3, 1, 0, 1, 0, 0, 1);
			AddSprite(2, 6, 0, 1, 0, 0, 0, 1);
			AddSprite(7, 4, 0, 0, 1, 0, 0, 0);
			AddSprite(3, 6, 0, 0, 1, 1, 0, 0);

			SetMainStart(3, 3);
			
			return true;
		}
		// Level 16 has twenty sprites and is the last block, which matches the cap of 16 in
		// GUIScript.
		if(Index == i++)
		{
			AddSprite(3, 3, 0, 0, 1, 0, 0, 0);
			AddSprite(2, 6, 1, 0, 1, 1, 1, 0);
			AddSprite(3, 2, 0, 1, 0, 0, 1, 1);
			AddSprite(0, 6, 1, 0, 1, 1, 1, 0);
			AddSprite(1, 0, 0, 1, 0, 1, 1, 1);
			AddSprite(5, 1, 0, 1, 1, 0, 0, 1);
			AddSprite(4, 5, 1, 1, 1, 1, 1, 0);
			AddSprite(7, 6, 1, 1, 0, 1, 1, 1);
			AddSprite(1, 7, 0, 1, 0, 1, 1, 1);
			AddSprite(6, 6, 1, 0, 1, 1, 1, 1);
			AddSprite(2, 1, 0, 1, 1, 0, 1, 1);
			AddSprite(2, 2, 0, 0, 0, 0, 0, 1);
			AddSprite(1, 4, 0, 1, 1, 1, 0, 0);
			AddSprite(4, 0, 1, 0, 1, 1, 0, 1);
			AddSprite(1, 6, 0, 1, 0, 0, 0, 1);
			AddSprite(7, 2, 1, 0, 1, 0, 0, 0);
			AddSprite(4, 3, 0, 0, 1, 0, 0, 0);
			AddSprite(4, 4, 1, 0, 0, 0, 1, 0);
			AddSprite(5, 0, 0, 0, 0, 0, 0, 1);
			AddSprite(5, 5, 1, 0, 1, 1, 0, 0);

			SetMainStart(3, 3);
			
			return true;
		}
		// Reached for 0, negatives or anything above 16, with nothing added to the map.
		return false;
	}
	
}
