// Test helper: runs the game in the stand-in player from its own start, as a player would.
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
	public static readonly DataServer.Server Packs = StartPacks();
	public readonly string Storage;
	public Player.Host Host;

	static DataServer.Server StartPacks()
	{
		var s = new DataServer.Server();
		s.Start(null, 0);
		return s;
	}

	// A new player; a storage folder that already holds packs and saves skips the download.
	public Play(string storage = null)
	{
		Storage = storage ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Storage);
		Host = new Player.Host(storage: Storage, hostMap: "files.example=" + Packs.HostMapTarget);
	}

	public string Screen => Host.ScreenText();

	// Runs frames until the screen shows text, or fails after max frames.
	public void Until(string text, int max = 600)
	{
		for (int i = 0; i < max; i++)
		{
			Host.Frame();
			if (Host.ScreenText().Contains(text)) return;
		}
		Assert.Fail("\"" + text + "\" not shown after " + max + " frames; the screen:\n" + Screen + (Host.FirstException == null ? "" : "\n" + Host.FirstException));
	}

	public void Frames(int n) { for (int i = 0; i < n; i++) Host.Frame(); }

	// The game's own state, read as a debugger would: a field of gameSystem, GameLib ("app.") or SHARED_DATA ("sd.").
	public object Get(string name)
	{
		const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static;
		object o = Host.Game;
		if (name.StartsWith("app.")) { o = typeof(gameSystem).GetField("gameLibWork", all).GetValue(o); name = name.Substring(4); }
		else if (name.StartsWith("sd.")) { o = typeof(gameSystem).GetField("shared_data", all).GetValue(o); name = name.Substring(3); }
		return o.GetType().GetField(name, all).GetValue(o);
	}

	// Walks the player to a cell with the arrow keys, across first, then up or down.
	public void WalkTo(int cx, int cy)
	{
		for (int axis = 0; axis < 2; axis++)
			for (int stuck = 0; stuck < 30; )
			{
				int c = ((short[])Get(axis == 0 ? "app.gchr_x" : "app.gchr_y"))[0], t = (axis == 0 ? cx : cy) * 60;
				if (c == t) break;
				Host.Key(axis == 0 ? (t > c ? "RightArrow" : "LeftArrow") : (t > c ? "DownArrow" : "UpArrow"));
				Frames(2);
				stuck = ((short[])Get(axis == 0 ? "app.gchr_x" : "app.gchr_y"))[0] == c ? stuck + 1 : 0;
			}
		Frames(4);
	}

	// Taps character n where it stands on the screen.
	public void TapCharacter(int n)
	{
		Tap(((short[])Get("app.gchr_x"))[n] + 30 - System.Convert.ToInt32(Get("app.scr_now_x")), ((short[])Get("app.gchr_y"))[n] + 30 - System.Convert.ToInt32(Get("app.scr_now_y")));
	}

	// From the title: New Game, voice on, NORMAL difficulty, then the field.
	public void NewGame()
	{
		Tap(239, 427);
		Until("是");
		Tap(239, 427);
		Tap(239, 427);
		Until("请选择游戏难度");
		Tap(559, 427);
		UntilPhase(13);
		Assert.Equal(13, System.Convert.ToInt32(Get("sd.gamPha")));
	}

	// Runs up to 300 frames until the game is in phase pha.
	public void UntilPhase(int pha)
	{
		for (int i = 0; i < 300 && System.Convert.ToInt32(Get("sd.gamPha")) != pha; i++) Host.Frame();
	}

	// Talks to character n standing at (cx, cy), from the cell below it, until its first words show.
	public void Talk(int n, int cx, int cy, string text)
	{
		WalkTo(cx, cy + 1);
		Host.Key("UpArrow");
		Frames(6);
		TapCharacter(n);
		Until(text);
	}

	// The system menu from the field: the menu key, then its entry (tapped twice: the first tap picks it).
	public void SystemMenu()
	{
		Host.Menu();
		Frames(20);
		Tap(798, 318);
		Tap(798, 318);
	}

	public void Tap(int x, int y, int wait = 10) { Host.Tap(x, y); Frames(wait); }

	// A finger resting three frames: screens that open with not_flip_cnt read no touches for two frames, so a one-frame tap's release is lost.
	public void Hold(int x, int y, int wait = 10) { for (int i = 0; i < 3; i++) { Host.Schedule((Host.FrameCount + 1) + " touch " + x + " " + y); Frames(1); } Frames(wait); }

	// A fresh start: accept the download to the device, then the title menu.
	public Play ToTitle()
	{
		Until("下载到移动设备");
		Tap(480, 310);
		Until("数据下载完成");
		Tap(480, 420);
		Until("新游戏");
		return this;
	}

	public void Dispose()
	{
		Assert.Null(Host.FirstException);
	}
}
