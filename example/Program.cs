/*
 * Drives the example level from standard input. Main registers Level.Build as scene 0 and requests
 * its load. For each line it releases every input, applies the ones named, runs the host that many
 * frames and prints the state. The loop ends at the end of input or once the game has called
 * Application.Quit.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: plays the host's part for the example level. Each input line holds a number of frames
/// and the inputs held during them, such as "30 Horizontal=1 Jump"; after each line one line of state.
/// </summary>
public static class Program
{
    static readonly string[] Buttons = { "Jump", "Active", "Power", "Cancel", "Submit" };

    public static void Main()
    {
        // Invariant culture makes float.Parse accept 0.5 and makes the F2 formats print a dot on
        // any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Host.AddScene(Level.Build);
        // The load is only requested here; the scene is built at the start of the first frame that
        // a valid line runs.
        SceneManager.LoadScene(0);
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // An empty line, or one whose first word isn't an integer, prints the usage and runs
            // no frames.
            if (words.Length == 0 || !int.TryParse(words[0], out int frames))
            {
                Console.WriteLine("? a line is: frames [Horizontal=-1..1] [Jump] [Active] [Power] [Cancel] [Submit] [Up] [Down]");
                continue;
            }
            // Every line starts with nothing held, so an input lasts only for the frames of the
            // line that names it.
            Input.SetAxis("Horizontal", 0);
            foreach (string b in Buttons) Input.SetButton(b, false);
            Input.SetKey(KeyCode.UpArrow, false);
            Input.SetKey(KeyCode.DownArrow, false);
            for (int i = 1; i < words.Length; i++)
            {
                string[] kv = words[i].Split('=');
                // A word with one = sets that axis, such as Horizontal=-1; a value that isn't a
                // number makes float.Parse throw.
                if (kv.Length == 2) Input.SetAxis(kv[0], float.Parse(kv[1]));
                else if (words[i] == "Up") Input.SetKey(KeyCode.UpArrow, true);
                else if (words[i] == "Down") Input.SetKey(KeyCode.DownArrow, true);
                else Input.SetButton(words[i], true);
            }
            Host.Frames(frames);
            Console.WriteLine(State());
        }
    }

    /// <summary>
    /// Place is the saved StartPlace setting, or -1 if none has been saved.
    /// </summary>
    static string State()
    {
        Vector3 p = Game.player.transform.position;
        PowerManager power = Game.powerManager;
        return string.Format("t={0:F2} player=({1:F2}, {2:F2}) ground={3} power={4:F2} on={5} pause={6} place={7}",
            Time.time, p.x, p.y, Game.player.GetComponent<Character>().isOnGround() ? "yes" : "no", power.getPower(),
            power.isUsingPower() ? "yes" : "no", Game.game.pauseMenu.activeSelf ? "open" : "closed", PlayerPrefs.GetFloat("StartPlace", -1));
    }
}
