// The start: plays Unity's part for the game and reads one command a line from standard input.
using System;

GameHost Host = new GameHost();
Console.WriteLine(Host.ScreenText());
string Line;
while ((Line = Console.ReadLine()) != null)
{
	Console.WriteLine();
	Console.WriteLine("> " + Line);
	Console.WriteLine(Host.Command(Line));
}
