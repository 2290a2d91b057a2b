using UnityEngine;

public class TileScript : MonoBehaviour {

	// Reference to the TileMap object
	public TileMap MainScript;

	// Our tile object we use for mouse stuffs
	public GameObject TileObj;

	// Graphics to update for color and such
	public SpriteRenderer TileGraphObj;

	// Positions on TileMap of tile
	public int PosX;
	public int PosY;

	// Which way to try to move towards
	public MoveDir TryMotionDir;

	// Which connections we have
	public GraphConnect Connections;

	// Bool because if we are star or not
	public bool IsStar;

	// Whether this tile currently has energy
	public bool IsEnergy;

	// Mouse Stuffs
	public bool IsMouseOver;

	// Red voors warning
	public float TimeLastBlock;
	// Green Voors, indicating source/whatever
	public float TimeLastEnUp;
	public float TimeLastEnDown;
	// Passed onto our list of references on red voors
	public GameObject[] RedWarn = new GameObject[(int)MoveDir.RDown + 1];

	// So red/green voors go away after a bit
	public bool HadEnergy;

	// Start Drag mouse position
	Vector2 StartDragMousePos;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {

	}

	public void TriggerBlock()
	{
		TimeLastBlock = 1;
	}

	/// <summary>
	/// Advances the flash timers by the fixed step, so it is meant to be driven from a fixed-rate
	/// loop. The block flash fades three times faster: from 1 to 0 in about a third of a second,
	/// against one second for the power flashes.
	/// </summary>
	public void Tick()
	{
		if(TimeLastBlock > 0)
			TimeLastBlock -= Time.fixedDeltaTime * 3;
		if(TimeLastEnUp > 0)
			TimeLastEnUp -= Time.fixedDeltaTime;
		if(TimeLastEnDown > 0)
			TimeLastEnDown -= Time.fixedDeltaTime;

		SpriteRenderer tileRenderer = renderer as SpriteRenderer;

		Color energyLow = new Color(1, 0, 0);
		Color energyHigh = new Color(0, 1, 0);
		Color graphColor = (!IsEnergy ? energyLow : energyHigh);

		if(MainScript.IsWinState())
		{
			graphColor = Color.Lerp(graphColor, new Color(1, 1, 0), 1 - MainScript.TimeBlackScreen);
		}

		if(TileGraphObj != null)
		{
			TileGraphObj.color = graphColor;
		}

		// A power change restarts only its own flash and clears the opposite one, so a quick
		// on-off shows only the latest change.
		if(IsEnergy != HadEnergy)
		{
			if(IsEnergy)
			{
				TimeLastEnUp = 1;
				TimeLastEnDown = 0;
			}
			else
			{
				TimeLastEnUp = 0;
				TimeLastEnDown = 1;
			}
			HadEnergy = IsEnergy;
		}


		Color normalColor = new Color(0.3f, 0, 1);
		Color starColor = new Color(0.1f, 0f, 0.5f);

		Color mouseColor = new Color(1, 1, 1);

		Color normalFade = (IsStar ? starColor : normalColor);

		if(IsMouseOver)
		{
			normalFade = Color.Lerp(normalFade, mouseColor, 0.9f);
		}

		// Only one flash shows at a time, with block first, then power gained, then power lost.
		// Each timer is also the lerp weight, so the tint fades as it counts down.
		if(TimeLastBlock > 0)
		{
			normalFade = Color.Lerp(normalFade, new Color(1, 1, 0.2f), TimeLastBlock);
		}
		else if(TimeLastEnUp > 0)
		{
			normalFade = Color.Lerp(normalFade, new Color(0, 1, 0), TimeLastEnUp);
		}
		else if(TimeLastEnDown > 0)
		{
			normalFade = Color.Lerp(normalFade, new Color(1, 0, 0), TimeLastEnDown);
		}

		tileRenderer.color = normalFade;
	}

}
public enum MoveDir
{
	None,
	Left,
	Right,
	LTop,
	RTop,
	LDown,
	RDown,
}
