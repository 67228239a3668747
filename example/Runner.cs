/*
 * Plays a script of text commands against Host. Run strips # comments and blank lines, opens Main
 * unless the first command loads a scene, and stops once Host asks to quit. Execute splits each
 * command into words and advances frames. Click, ScreenPoint and Show search the active objects of
 * Host.Hierarchy and write what they find to the output.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the script commands: scene, wait, click, tap, key, touch, show and prefs.
/// </summary>
public class Runner
{
	private readonly TextWriter output;

	public Runner(TextWriter output)
	{
		this.output = output;
	}

	public void Run(string[] script)
	{
		var commands = script.Select(line => line.Split('#')[0].Trim()).Where(line => line.Length > 0).ToList();
		// A script without an opening scene command starts from Main, with one frame run before
		// the first command.
		if (commands.Count == 0 || !commands[0].StartsWith("scene ", StringComparison.Ordinal))
		{
			Host.LoadScene("Main");
			Host.Frame();
		}
		foreach (string command in commands)
		{
			if (Host.quitRequested)
			{
				break;
			}
			Execute(command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
		}
		Host.Quit();
	}

	private void Execute(string[] words)
	{
		switch (words[0])
		{
			case "scene":
				Host.LoadScene(words[1]);
				Host.Frame();
				break;
			case "wait":
				// Seconds become frames at 60 per second: wait 1.5 runs 90 frames, and wait 0.01
				// rounds 0.6 up to 1. A quit request ends the wait early.
				int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 60f);
				for (int i = 0; i < frames && !Host.quitRequested; i++)
				{
					Host.Frame();
				}
				break;
			case "click":
				Click(words[1]);
				break;
			case "tap":
				// Three words give screen coordinates; two words name an object, and ScreenPoint
				// finds its point.
				Vector2? point = words.Length == 3 ? new Vector2(Number(words[1]), Number(words[2])) : ScreenPoint(words[1]);
				if (point == null)
				{
					output.WriteLine("no object " + words[1]);
					break;
				}
				Input.PressMouse(point.Value);
				Host.Frame();
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
				Host.Frame();
				break;
			case "touch":
				Input.Touch(int.Parse(words[1], CultureInfo.InvariantCulture));
				Host.Frame();
				break;
			case "show":
				Show();
				break;
			case "prefs":
				foreach (var pair in PlayerPrefs.All)
				{
					output.WriteLine("pref " + pair.Key + " = " + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
				}
				break;
			default:
				output.WriteLine("unknown command " + words[0]);
				break;
		}
	}

	private static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	private void Click(string name)
	{
		// Only the first active object with this name and an enabled Button is pressed. A frame
		// runs even when Press reports the button disabled.
		var buttons = Host.Hierarchy().Where(go => go.name == name && go.activeInHierarchy).Select(go => go.GetComponent<Button>()).Where(b => b != null && b.enabled).ToList();
		if (buttons.Count == 0)
		{
			output.WriteLine("no button " + name);
			return;
		}
		if (!buttons[0].Press())
		{
			output.WriteLine("button " + name + " is disabled");
		}
		Host.Frame();
	}

	private static Vector2? ScreenPoint(string name)
	{
		GameObject target = Host.Hierarchy().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		if (target == null)
		{
			return null;
		}
		// UI positions are already in pixels, so only world objects go through the main camera.
		// Without a main camera, the raw world position is used.
		if (target.transform is RectTransform || Camera.main == null)
		{
			return target.transform.position;
		}
		return Camera.main.WorldToScreenPoint(target.transform.position);
	}

	private void Show()
	{
		output.WriteLine("scene " + Application.loadedLevelName);
		foreach (GameObject go in Host.Hierarchy().Where(go => go.activeInHierarchy))
		{
			foreach (Text text in go.GetComponents<Text>().Where(t => t.enabled))
			{
				output.WriteLine("text " + go.name + ": " + text.text);
			}
			foreach (Button button in go.GetComponents<Button>().Where(b => b.enabled))
			{
				output.WriteLine("button " + go.name + ": " + (button.interactable ? "on" : "off"));
			}
			if (go.GetComponent<Player>() != null)
			{
				// Positions print with one decimal in the invariant culture, so a player at 3.14,
				// -2 reads player 3.1 -2.0.
				output.WriteLine(string.Format(CultureInfo.InvariantCulture, "player {0:F1} {1:F1}", go.transform.position.x, go.transform.position.y));
			}
			if (go.GetComponent<Mob>() != null)
			{
				output.WriteLine(string.Format(CultureInfo.InvariantCulture, "mob {0} {1:F1} {2:F1}", go.name, go.transform.position.x, go.transform.position.y));
			}
		}
	}
}
