/*
 * Holds tile connection flags and grid snapshots. GraphConnect keeps one bool per MoveDir value,
 * and SaveState copies a grid's TileScript entries into new lists so that RestoreState can write
 * them back in place.
 */
using System.Collections.Generic;

public class GraphConnect{
	/// <summary>
	/// The array is indexed by casting MoveDir, so the seven slots must match the enum with
	/// None as one of them.
	/// </summary>
	public bool[] G = new bool[7];
	
	/// <summary>
	/// Every slot, None included, starts unconnected.
	/// </summary>
	public GraphConnect(){
		for(int i =0; i < 7; i++)
		{
			this.G[i] = false;
		}
	}
	
	public GraphConnect(bool L, bool R, bool LT, bool RT, bool LD, bool RD){
		this.G[(int)MoveDir.None] = false;
		this.G[(int)MoveDir.Left] = L;
		this.G[(int)MoveDir.Right] = R;
		this.G[(int)MoveDir.LTop] = LT;
		this.G[(int)MoveDir.RTop] = RT;
		this.G[(int)MoveDir.LDown] = LD;
		this.G[(int)MoveDir.RDown] = RD;
	}
	
	/// <summary>
	/// Any nonzero argument means connected, so 2 or -1 act like 1.
	/// </summary>
	public GraphConnect(int L, int R, int LT, int RT, int LD, int RD){
		this.G[(int)MoveDir.None] = false;
		this.G[(int)MoveDir.Left] = !(L == 0);
		this.G[(int)MoveDir.Right] = !(R == 0);
		this.G[(int)MoveDir.LTop] = !(LT == 0);
		this.G[(int)MoveDir.RTop] = !(RT == 0);
		this.G[(int)MoveDir.LDown] = !(LD == 0);
		this.G[(int)MoveDir.RDown] = !(RD == 0);
	}
	
	public void SetConnect(MoveDir Dir, bool Value){
		this.G[(int)Dir] = Value;
	}
	
	/// <summary>
	/// A MoveDir whose int value falls outside 0 to 6 throws IndexOutOfRangeException.
	/// </summary>
	public bool IsConnected(MoveDir Dir){
		return this.G[(int)Dir];
	}
}



public class SaveState{
	
	public List<List<TileScript>> Cells;
	
	public SaveState(List<List<TileScript>> InCells){
		Cells = new List<List<TileScript>>();
		for(int i =0; i < InCells.Count; i++){
			Cells.Add(new List<TileScript>());
			for(int j =0; j < InCells[i].Count; j++){
				Cells[i].Add(InCells[i][j]);
			}
		}
		
	}
	
	/// <summary>
	/// Overwrites entries in place and never adds or removes any; if InCells is larger than the
	/// snapshot in either dimension, indexing throws.
	/// </summary>
	public void RestoreState(List<List<TileScript>> InCells){
		for(int i =0; i < InCells.Count; i++){
			for(int j =0; j < InCells[i].Count; j++){
				InCells[i][j] = Cells[i][j];
			}
		}
	}
}
