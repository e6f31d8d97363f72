// The start: plays the engine's part for the menu scene. Usage: PLAYER SESSION, the values chosen
// in the menu's two dropdowns (none: nothing chosen).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

SceneManager.LoadScene("Menu");
Dropdown playerID = new GameObject("PlayerID").AddComponent<Dropdown>();
Dropdown sessionID = new GameObject("SessionID").AddComponent<Dropdown>();
Text warningMessage = new GameObject("WarningMessage").AddComponent<Text>();
new GameObject("TetrisSoundController").AddComponent<TetrisSoundController>();
new GameObject("MenuSound").AddComponent<MenuSound>();
MenuController menu = new GameObject("MenuController").AddComponent<MenuController>();
menu.playerID = playerID;
menu.sessionID = sessionID;
menu.warningMessage = warningMessage;

// The menu shows, then the user chooses.
Engine.RunFrames();
if (args.Length == 2)
{
    playerID.value = int.Parse(args[0]);
    sessionID.value = int.Parse(args[1]);
}
Engine.RunFrames();
Console.WriteLine("Players: " + string.Join(", ", playerID.options.Select(o => o.text)));
Console.WriteLine("Sessions: " + string.Join(", ", sessionID.options.Select(o => o.text)));
Console.WriteLine("Warning: " + warningMessage.text);

// The Play button.
menu.CheckInfos();
Engine.RunFrames();
Console.WriteLine("Warning: " + warningMessage.text);
Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
foreach (string file in LogController.GetInstance().GetFiles(""))
{
    Console.WriteLine("Log: " + file);
}
Application.Quit();
