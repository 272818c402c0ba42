// Save in the field, load it from the title of a second start.
using Xunit;

public class SaveTests
{
	// A first start: new game, a few steps right, saved in slot 1 from the field shortcut.
	static string SavedInSlot1(int steps, out int x)
	{
		// The Play is disposed on return, but its storage path is handed back so that a second
		// start can reuse it.
		using var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		for (int i = 0; i < steps; i++) { p.Host.Key("RightArrow"); p.Frames(2); }
		// The extra frames come only after steps, so the last step can end before x is read.
		if (steps > 0) p.Frames(10);
		x = ((short[])p.Get("app.gchr_x"))[0];
		// 896,20 is the field's save shortcut. The yes at 312,292 is tapped without waiting for
		// the dialog text.
		p.Tap(896, 20);
		p.Until("无数据");
		p.Tap(480, 160);
		p.Tap(312, 292);
		p.Until("Green Plains");
		return p.Storage;
	}

	// A second start on the same storage, at the title's load list.
	static Play LoadList(string storage)
	{
		var q = new Play(storage);
		q.Until("载入游戏");
		// A tap may only move the cursor onto the load entry, so it is tapped up to three times
		// until the load list's wording appears.
		for (int i = 0; i < 3 && !q.Screen.Contains("读取"); i++) q.Tap(711, 427);
		return q;
	}
	[Fact]
	public void AGameSavedInTheFieldLoadsBackAfterARestart()
	{
		string storage = SavedInSlot1(4, out int x);
		using var q = LoadList(storage);
		q.Until("Green Plains");
		q.Frames(10);
		q.Tap(480, 160);
		q.Until("读取第 1 存档吗");
		q.Tap(312, 292);
		q.UntilPhase(13);
		Assert.Equal(13, System.Convert.ToInt32(q.Get("sd.gamPha")));
		q.Frames(30);
		Assert.Equal(x, ((short[])q.Get("app.gchr_x"))[0]);
	}

	[Fact]
	public void TheSuspendSaveOfAWalkIsResumedByContinue()
	{
		string storage;
		int x;
		// The walk is never saved by hand. Disposing this Play and starting again must still offer
		// continue at the title and resume at the same x.
		using (var p = new Play())
		{
			p.ToTitle();
			p.NewGame();
			p.Frames(20);
			for (int i = 0; i < 8; i++) { p.Host.Key("RightArrow"); p.Frames(2); }
			p.Frames(30);
			x = ((short[])p.Get("app.gchr_x"))[0];
			storage = p.Storage;
		}
		using var q = new Play(storage);
		q.Until("继续游戏");
		q.Tap(71, 427);
		q.Tap(71, 427);
		q.UntilPhase(13);
		q.Frames(30);
		Assert.Equal(x, ((short[])q.Get("app.gchr_x"))[0]);
	}

	[Fact]
	public void TheSystemMenuSavesAndLoadsBackTheParty()
	{
		using var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		int x = ((short[])p.Get("app.gchr_x"))[0];
		p.SystemMenu();
		// Holding the system menu's first entry opens the save list.
		p.Hold(78, 192);
		p.Until("无数据");
		p.Tap(480, 160);
		p.Until("要在 1 号存档保存吗");
		p.Tap(312, 292);
		p.Tap(480, 320);
		Assert.Contains("Green Plains", p.Screen);
		// Three backs close the save list and the menus before the walk. The NotEqual below checks
		// that the party really moved, so the load has something to undo.
		for (int i = 0; i < 3; i++) { p.Host.Back(); p.Frames(20); }
		for (int i = 0; i < 4; i++) { p.Host.Key("RightArrow"); p.Frames(2); }
		p.Frames(10);
		Assert.NotEqual(x, ((short[])p.Get("app.gchr_x"))[0]);
		p.SystemMenu();
		p.Tap(258, 192);
		p.Hold(258, 192);
		p.Tap(480, 160);
		p.Until("读取第 1 存档吗");
		p.Tap(312, 292);
		p.Frames(60);
		Assert.Equal(13, System.Convert.ToInt32(p.Get("sd.gamPha")));
		Assert.Equal(x, ((short[])p.Get("app.gchr_x"))[0]);
	}

	[Fact]
	public void OptionsOpenFromTheSystemMenuAndReturnToIt()
	{
		using var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		p.SystemMenu();
		p.Tap(438, 192);
		p.Hold(438, 192);
		p.Until("方向键位置");
		p.Host.Back();
		p.Until("系统选项");
	}

	[Fact]
	public void AnEmptySlotIsRefusedOnLoad()
	{
		using var q = LoadList(SavedInSlot1(0, out _));
		q.Until("无数据");
		q.Frames(10);
		// y 250 is slot 2, one row below slot 1 at 160. It is empty because only slot 1 was saved.
		q.Tap(480, 250);
		q.Tap(480, 250);
		q.Frames(30);
		// After the refusal the cursor is still on row 1, which is slot 2 counted from zero. Both
		// phases stay 0x15, and no confirm dialog appears.
		Assert.Equal(1, System.Convert.ToInt32(q.Get("app.menu_csr")));
		Assert.Equal(0x15, System.Convert.ToInt32(q.Get("app.sys_menu_pha")));
		Assert.Equal(0x15, System.Convert.ToInt32(q.Get("sd.gamPha")));
		Assert.DoesNotContain("存档吗", q.Screen);
		Assert.Contains("无数据", q.Screen);
	}

	[Fact]
	public void AMovedPadIsKeptAtTheNextStart()
	{
		// Reads field f of the first element of key_disp_ofs through reflection and converts it to
		// int.
		static int Ofs(Play p, string f) { object k = ((System.Array)p.Get("sd.key_disp_ofs")).GetValue(0); return System.Convert.ToInt32(k.GetType().GetField(f).GetValue(k)); }
		string storage;
		int x, y;
		using (var p = new Play())
		{
			p.ToTitle();
			p.Tap(559, 547);
			p.Tap(559, 547);
			p.Until("方向键显示");
			p.Tap(600, 540);
			p.Tap(600, 540);
			p.Until("可以在红色区域随意放置按钮。");
			var at = new UnityEngine.Vector2(200, 640 - 300);
			UnityEngine.Input.SetTouches(new UnityEngine.Touch(0, at, UnityEngine.TouchPhase.Began));
			p.Frames(5);
			UnityEngine.Input.SetTouches(new UnityEngine.Touch(0, at, UnityEngine.TouchPhase.Ended));
			p.Frames(2);
			p.Tap(700, 490);
			var s = (sbyte[])p.Get("sd.sys_save");
			// Each offset is stored little endian in sys_save bytes 200 to 203, and the short cast
			// keeps the sign. Bytes 0x2C, 0x01 give 300, and 0xFF, 0xFF give -1.
			x = (short)((s[201] & 0xff) << 8 | (s[200] & 0xff));
			y = (short)((s[203] & 0xff) << 8 | (s[202] & 0xff));
			Assert.NotEqual((0, 0), (x, y));
			Assert.Equal((x, y), (Ofs(p, "ofsX"), Ofs(p, "ofsY")));
			storage = p.Storage;
		}
		using var q = new Play(storage);
		q.Until("新游戏");
		// The fresh start must load the same offsets back from storage.
		Assert.Equal((x, y), (Ofs(q, "ofsX"), Ofs(q, "ofsY")));
	}
}
