// The host program: does the engine's part (start, frame loop, touches and button presses) and
// prints the screen as text after each typed command.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PriveLio;
using UnityEngine;

public static class Player
{
	/// <summary>Starts the game afresh: the PlayerPrefs file, the random seed, then the Director.</summary>
	public static void Boot(string prefsFile, int? seed = null)
	{
		Engine.Reset();
		PlayerPrefs.FilePath = prefsFile;
		if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
		Builders.RegisterAll();
		new GameObject("Director").AddComponent<Director>();
		Engine.Tick(0);
	}

	public static void Wait(float seconds)
	{
		for (int i = 0; i < (int)Math.Round(seconds * 60); i++) Engine.Tick(1f / 60f);
	}

	/// <summary>Runs one command and returns the screen, or what went wrong.</summary>
	public static string Command(string line)
	{
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return Show();
		switch (w[0])
		{
			case "tap":
				Board board = GameData.GM == null ? null : GameData.GM[int.Parse(w[1]), int.Parse(w[2])];
				if (board == null || board.DefaultTile == null) return "no cell there\n" + Show();
				board.DefaultTile.gameObject.SendMessage("OnMouseDown");
				board.DefaultTile.gameObject.SendMessage("OnMouseUp");
				break;
			case "click":
				tk2dUIItem[] items = Items().Where(i => i.gameObject.name == w[1]).ToArray();
				int n = w.Length > 2 ? int.Parse(w[2]) : 1;
				if (n < 1 || n > items.Length || !items[n - 1].Press()) return "no such button: " + w[1] + "\n" + Show();
				break;
			case "escape":
				Scene.Escape();
				break;
			case "wait":
				Wait(float.Parse(w[1], CultureInfo.InvariantCulture));
				break;
			case "show":
				break;
			default:
				return "commands: tap X Y, click NAME [N], escape, wait S, show, quit\n";
		}
		// The frame after the command: a scene change it asked for takes effect.
		Engine.Tick(0);
		return Show();
	}

	// A toggle shows its state beside its name.
	static string Label(tk2dUIItem item)
	{
		tk2dUIToggleButton toggle = item.GetComponent<tk2dUIToggleButton>();
		return toggle == null ? item.gameObject.name : item.gameObject.name + (toggle.IsOn ? "[on]" : "[off]");
	}

	static tk2dUIItem[] Items()
	{
		return Scene.Top == null ? new tk2dUIItem[0] : Scene.Top.GetComponentsInChildren<tk2dUIItem>();
	}

	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("scene: {0}", Scene.Current);
		if (Scene.IsPopupOpen()) sb.AppendFormat("  popups: {0}", string.Join(" > ", Scene.Popups));
		if (Scene.IsLocked) sb.AppendFormat("  [{0}]", Scene.LockMessage);
		sb.AppendFormat("  coins: {0}\n", Wallet.GetItemCount("coin"));
		if (Scene.Top != null)
		{
			foreach (tk2dTextMesh text in Scene.Top.GetComponentsInChildren<tk2dTextMesh>().Where(t => t.text != ""))
				sb.AppendFormat("  {0}: {1}\n", text.gameObject.name, Regex.Replace(text.text, @"\^C[0-9A-Fa-f]{8}", "").Replace("\n", " "));
			sb.AppendFormat("  buttons: {0}\n", string.Join(" ", Items().Where(i => !i.GetComponent<BoxCollider>() || i.GetComponent<BoxCollider>().enabled).Select(Label)));
		}
		GameManager gm = GameData.GM;
		if (gm != null && gm.gameObject.activeInHierarchy)
		{
			for (int y = GameManager.HEIGHT - 1; y >= 0; y--)
			{
				sb.AppendFormat("  {0,2} ", y);
				for (int x = 0; x < GameManager.WIDTH; x++)
				{
					Board b = gm[x, y];
					char c = b.TileType == TILETYPE.EMPTY ? '#' : b.ColorTile != null ? (char)('0' + b.ColorIndex) : IsHint(gm, b) ? '*' : '.';
					sb.Append(c);
				}
				sb.Append('\n');
			}
			sb.Append("     012345678\n");
			sb.AppendFormat("  score: {0}  time: {1:F1}  boosters: {2}\n", gm.Score, gm.PlayTime, gm.BoosterCount);
		}
		return sb.ToString();
	}

	// The hint square of the game, or a tutorial's sign, standing on the cell.
	static bool IsHint(GameManager gm, Board b)
	{
		Vector3 d = gm.containerD.transform.localPosition;
		Vector3 p = gm.guideSquare.transform.localPosition - d;
		if (gm.guideSquare.activeSelf && Near(p, b.LocalPosition)) return true;
		for (int i = 0; i < gm.containerD.transform.childCount; i++)
		{
			Transform c = gm.containerD.transform.GetChild(i);
			if (c.name == "guideSign" && c.gameObject.activeSelf && Near(c.localPosition, b.LocalPosition)) return true;
		}
		return false;
	}

	static bool Near(Vector3 a, Vector3 b)
	{
		return Math.Abs(a.x - b.x) < 0.01f && Math.Abs(a.y - b.y) < 0.01f;
	}

	public static void Main(string[] args)
	{
		string prefs = "prefs.json";
		int? seed = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--prefs") prefs = args[i + 1];
			else if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
		}
		Boot(prefs, seed);
		Console.Write(Show());
		string line;
		while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "quit") break;
			// As the engine does, an error in the game's code is logged and play goes on.
			try { Console.Write(Command(line)); }
			catch (Exception e) { Console.Error.WriteLine(e); }
		}
	}
}
