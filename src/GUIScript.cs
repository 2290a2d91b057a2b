/*
 * Draws the whole immediate-mode menu on every OnGUI pass and turns clicks into calls on the
 * shared TileMap. While help is on, only the toggle and the help panels are shown. Otherwise it
 * draws path controls, a win panel, a grid of unlocked premade levels and a random-level panel. A
 * premade level loads only when LevelInt differs from LastSelectedLevel, so both the grid and the
 * Next Level button switch levels just by changing LevelInt.
 */
using UnityEngine;

public class GUIScript : MonoBehaviour {

	/// <summary>
	/// Number of premade levels listed in the grid; it grows by one when the last listed level is
	/// won, up to 16.
	/// </summary>
	private int VisibleLevelNumber = 1;
	public GUISkin MySkin;
	public TileMap MainMap;
	public Texture VictoryTex;
	public Transform MenuBlocker;
	public Transform MenuHelp;
	private bool IsInHelp = true;
	
	private GUIStyle RedTextStyle;
	/// <summary>
	/// LastSelectedLevel holds the index seen on the previous pass; both start at 0, so nothing
	/// loads until the index changes.
	/// </summary>
	private int LastSelectedLevel;
	private int LevelInt;
	private bool LastWasRandom;
	
	/// <summary>
	/// Index into RandomDifficultyStrings, so 0 to 3, handed unchanged to StartRandomLevel.
	/// </summary>
	private int RandomDifficulty;
	
	private string[] RandomDifficultyStrings = {"Easy", "Medium", "Hard", "Unknown"};


	// Use this for initialization
	void Start () {
		RedTextStyle = new GUIStyle();
		RedTextStyle.normal.textColor = new Color(1.0f, 0, 0);
	}
	
	public void SetVisibleLevel(int NewLevel){
		VisibleLevelNumber = NewLevel;
	}

	void OnGUI() {
		GUI.skin = MySkin;

		if(MainMap == null){
			return;
		}

		if(GUI.Button(new Rect(150, 530, 120, 50), (IsInHelp ? "Start" : "Help"))){
			IsInHelp = !IsInHelp;
		}

		MainMap.IsInHelp = IsInHelp;
		if(IsInHelp){
			MenuBlocker.gameObject.SetActive(true);
			MenuHelp.gameObject.SetActive(true);
			return;
		}
		else{
			MenuBlocker.gameObject.SetActive(false);
			MenuHelp.gameObject.SetActive(false);
		}


		bool bDoDebug = false;
		
		int CenterMenuX = 130;
		int SmallSize = 30;
		int CenterY = 10;
				
		int MiniMenuCountInput = 5;

		GUI.Box(new Rect(CenterMenuX, CenterY, 120, MiniMenuCountInput*SmallSize), "Current Path");
		CenterY += SmallSize;

		if(GUI.Button(new Rect(CenterMenuX+10, CenterY, 100, 20), "Reset"))
		{
			MainMap.ResetAll();
		}
		CenterY += SmallSize;
		if(GUI.Button(new Rect(CenterMenuX+10, CenterY, 100, 20), "Undo"))
		{
			MainMap.Undo();
		}
		CenterY += SmallSize*2;


		if(MainMap.IsWinState())
		{
			GUI.DrawTexture(new Rect(CenterMenuX, CenterY, 120, 120), VictoryTex, ScaleMode.ScaleToFit, true);
			CenterY += 80;

			if(!LastWasRandom){
				if(LevelInt < 15)
				{
					if(GUI.Button(new Rect(CenterMenuX+10, CenterY, 100, 20), "Next Level"))
					{
						// Unlocks a row only when the won level is the last one listed. With
						// VisibleLevelNumber 3 and LevelInt 2 this gives 4 and 3; the grid below
						// then sees 3 != 2 and calls StartPremadeLevel(4, true).
						if(LevelInt == VisibleLevelNumber-1 && VisibleLevelNumber < 16){
							VisibleLevelNumber++;
						}
						LevelInt++;
					}
				}
				CenterY += SmallSize;
			}
		}



		CenterY = 10;
		int CenterTitleX = 10;

		if(LastWasRandom){
			GUI.Label(new Rect(CenterTitleX+10, CenterY, 100, 20), "Levels");
		}
		else{
			GUI.Label(new Rect(CenterTitleX+10, CenterY, 100, 20), "Levels", RedTextStyle);
		}
		CenterY += SmallSize;

		string[] SelectLevelStrings = new string[VisibleLevelNumber] ;
		for(int i =0; i < VisibleLevelNumber; i++){
			SelectLevelStrings[i] = "Level " +(i+1);
		}
		
		LevelInt = GUI.SelectionGrid(new Rect(CenterTitleX+15, CenterY, 100, VisibleLevelNumber*SmallSize), LevelInt, SelectLevelStrings, 1);
		
		// A click or Next Level changes LevelInt here; after New Random both values are -1, so
		// nothing fires until a row is clicked.
		if(LevelInt != LastSelectedLevel){
			LastSelectedLevel = LevelInt;
			
			// The range check keeps -1 from loading; the grid's 0-based row becomes the 1-based
			// level number.
			if(LevelInt >= 0 && LevelInt < VisibleLevelNumber){
				MainMap.StartPremadeLevel(LevelInt+1, true);
			}

			LastWasRandom = false;
		}

		CenterY = 300;
		
		
		if(LastWasRandom){
			GUI.Label(new Rect(CenterMenuX+10, CenterY, 100, 20), "Random", RedTextStyle);
		}
		else{
			GUI.Label(new Rect(CenterMenuX+10, CenterY, 100, 20), "Random");

		}
		CenterY += SmallSize;
		
		if(GUI.Button(new Rect(CenterMenuX+15, CenterY, 100, 40), "New Random"))
		{
			MainMap.StartRandomLevel(RandomDifficulty);
			LastWasRandom = true;
			// Setting both to -1 leaves no row highlighted and keeps the LastSelectedLevel check from
			// restarting a premade level on the next frame.
			LevelInt = -1;
			LastSelectedLevel = -1;
		}
		CenterY += SmallSize+20;
		
		
		int RandomSelectHeight = RandomDifficultyStrings.Length * SmallSize;
		// Four rows, 4 * 30 = 120 pixels tall; the chosen row is read by the next New Random
		// click.
		RandomDifficulty = GUI.SelectionGrid(new Rect(CenterMenuX+25, CenterY, 80, RandomSelectHeight), RandomDifficulty, RandomDifficultyStrings, 1);
		CenterY += RandomSelectHeight+SmallSize;


		CenterY = 10;
		CenterMenuX = 800;



		if(bDoDebug){
			if(GUI.Button(new Rect(CenterMenuX+10, CenterY, 100, 20), "Solution"))
			{
				MainMap.ViewSolution();
			}
			CenterY += SmallSize;
			if(GUI.Button(new Rect(CenterMenuX+10, CenterY, 100, 20), "Write Log"))
			{
				MainMap.WriteCellsToLog();
			}
			CenterY += SmallSize;
			if(LevelInt < 15)
			{
				if(GUI.Button(new Rect(CenterMenuX+10, CenterY, 100, 20), "Force Next"))
				{
					if(LevelInt == VisibleLevelNumber-1 && VisibleLevelNumber < 16){
						VisibleLevelNumber++;
					}
					LevelInt++;
				}
			}
			CenterY += SmallSize;
		}


		
	}
}
