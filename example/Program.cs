using System;
using UnityEngine;

// Plays the engine's part: starts with the main menu and runs one typed command a line. A blank
// line ends each answer.
Console.WriteLine(Commands.Start() + "\n");
string line;
while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
{
    Console.WriteLine(Commands.Run(line) + "\n");
}
