using System;
using UnityEngine;

// Plays the engine's part: starts with the main menu and runs one typed command a line.
Console.WriteLine(Commands.Start());
string line;
while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
{
    Console.WriteLine(Commands.Run(line));
}
