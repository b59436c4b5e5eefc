// The start: makes the main scene, shows it, then reads a player's commands from standard input (see README.md).
using System;

public static class Program
{
    public static void Main()
    {
        MainScene.Load();
        Console.Write(MainScene.Logs() + MainScene.Show());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.Write(MainScene.Run(line));
        MainScene.Run("quit");
    }
}
