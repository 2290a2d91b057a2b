// A plain stand-in for the Unity engine: the immediate GUI. Nothing is drawn: each control records
// what it would draw this frame, and a click that the host sets is taken by the first control
// whose rect holds it.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode
	{
		ScaleToFit,
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUISkin : Object
	{
	}

	public static class GUI
	{
		// What one control drew: Kind is Button, Box, Label, Texture or Grid; Text is a texture's name.
		public class Control
		{
			public string Kind;
			public Rect Position;
			public string Text;
			public GUIStyle Style;
			public string[] Cells;
			public Rect[] CellPositions;
			public int Selected;
		}

		public static GUISkin skin;

		// Set by the host, in GUI coordinates (top-left origin); cleared when taken or at the frame's end.
		public static Vector2? Click;
		public static List<Control> Drawn = new List<Control>();

		public static bool Button(Rect position, string text)
		{
			Draw("Button", position, text, null);
			return Take(position);
		}

		public static void Box(Rect position, string text)
		{
			Draw("Box", position, text, null);
		}

		public static void Label(Rect position, string text)
		{
			Draw("Label", position, text, null);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Draw("Label", position, text, style);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
		{
			Draw("Texture", position, image.name, null);
		}

		// Returns the clicked cell's index, else the one passed in.
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
		{
			int Rows = (texts.Length + xCount - 1) / xCount;
			Rect[] Cells = new Rect[texts.Length];
			for (int i = 0; i < texts.Length; i++)
			{
				Cells[i] = new Rect(position.x + i % xCount * position.width / xCount, position.y + i / xCount * position.height / Rows, position.width / xCount, position.height / Rows);
				if (Take(Cells[i]))
					selected = i;
			}
			Control Grid = Draw("Grid", position, null, null);
			Grid.Cells = texts;
			Grid.CellPositions = Cells;
			Grid.Selected = selected;
			return selected;
		}

		static Control Draw(string Kind, Rect Position, string Text, GUIStyle Style)
		{
			Control Drawing = new Control { Kind = Kind, Position = Position, Text = Text, Style = Style };
			Drawn.Add(Drawing);
			return Drawing;
		}

		static bool Take(Rect Position)
		{
			if (Click == null || !Position.Contains(Click.Value))
				return false;
			Click = null;
			return true;
		}
	}
}
