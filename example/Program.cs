/*
 * The start: does Unity's part for the game on this machine. It loads the scene built in code
 * (with the canvas's debugPlay on when "debugPlay" is given on the command line) and runs its first
 * frame, then reads one command a line until Quit or the end of the input, runs it, and prints
 * what the screen shows. An unknown command prints the usage.
 */
using System;
using System.Linq;
using UnityEngine;

GameScene scene = GameScene.Load(args.Contains("debugPlay"));
Console.WriteLine(scene.Screen());
string line;
while (!Host.quitRequested && (line = Console.ReadLine()) != null)
{
    if (!scene.Command(line))
    {
        Console.WriteLine(GameScene.USAGE);
    }
    else if (!Host.quitRequested)
    {
        Console.WriteLine(scene.Screen());
    }
}
