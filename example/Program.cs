// The start: does the engine's part. It builds the scenes, loads "Title" and then reads commands
// from standard input until its end, printing what the screen shows after each run of frames:
//   frames N                runs N frames of 0.02 s
//   hold KEY, release KEY   presses or lets go of a key or mouse button (W, A, S, D, F, Escape, Mouse0)
//   send OBJECT METHOD      calls a method on the named object, as a button or an animation event does
//   set OBJECT VALUE        moves the slider, or picks the dropdown entry, on the named object
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

Scenes.Register();
SceneManager.LoadScene("Title");
Engine.RunFrames(2);
Console.WriteLine(Scenes.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length < 2 || words[0].StartsWith("#")) { continue; }
    Console.WriteLine("> " + line.Trim());
    GameObject target = GameObject.Find(words[1]);
    switch (words[0])
    {
        case "frames" when int.TryParse(words[1], out int count):
            Engine.RunFrames(count);
            Console.WriteLine(Scenes.Screen());
            break;
        case "hold" when Enum.TryParse(words[1], out KeyCode key):
            Input.Hold(key);
            break;
        case "release" when Enum.TryParse(words[1], out KeyCode key):
            Input.Release(key);
            break;
        case "send" when target != null && words.Length > 2:
            target.SendMessage(words[2]);
            break;
        case "set" when target != null && words.Length > 2 && float.TryParse(words[2], CultureInfo.InvariantCulture, out float value):
            if (target.GetComponent<Slider>() is Slider slider) { slider.value = value; }
            if (target.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown) { dropdown.value = (int)value; }
            break;
        default:
            Console.WriteLine("Not understood, or no active object of that name.");
            break;
    }
}
