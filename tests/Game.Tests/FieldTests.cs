// New game and the field map.
using Xunit;

public class FieldTests
{
	[Fact]
	public void NewGameLeadsToTheFieldWhereTheArrowKeysWalk()
	{
		using var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(10);
		int plyIdx = System.Convert.ToInt32(p.Get("app.plyIdx"));
		int x = System.Convert.ToInt32(((short[])p.Get("app.gchr_x"))[plyIdx]);
		for (int i = 0; i < 8; i++) { p.Host.Key("RightArrow"); p.Frames(2); }
		Assert.True(System.Convert.ToInt32(((short[])p.Get("app.gchr_x"))[plyIdx]) > x);
		Assert.Contains("map_00", p.Screen);
	}

	static void Walk(Play p, string key, int presses) { for (int i = 0; i < presses; i++) { p.Host.Key(key); p.Frames(2); } p.Frames(10); }

	[Fact]
	public void ThePassageNorthOfTheStartLeadsToTheTown()
	{
		using var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		Walk(p, "UpArrow", 16);
		p.Until("map_01", 120);
	}

	[Fact]
	public void TappingAPersonTalksAndTheirKpAddGrantsPointsOnce()
	{
		using var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		for (int i = 0; i < 40 && ((short[])p.Get("app.gchr_x"))[0] < 1320; i++) { p.Host.Key("RightArrow"); p.Frames(2); }
		p.Frames(10);
		p.Host.Key("UpArrow");
		p.Frames(6);
		int x = ((short[])p.Get("app.gchr_x"))[1] + 30 - System.Convert.ToInt32(p.Get("app.scr_now_x"));
		int y = ((short[])p.Get("app.gchr_y"))[1] + 30 - System.Convert.ToInt32(p.Get("app.scr_now_y"));
		p.Tap(x, y);
		p.Until("送上50点数", 300);
		Assert.Equal(50, ((short[])p.Get("app.kakin_hensu"))[0]);
	}

	[Fact]
	public void WalkingTheFieldMeetsARandomEncounterThatHandsOverToTheBattle()
	{
		using var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		bool met = false;
		for (int i = 0; i < 600 && !met; i++)
		{
			p.Host.Key(i / 40 % 2 == 0 ? "DownArrow" : "UpArrow");
			p.Frames(2);
			met = System.Convert.ToInt32(p.Get("sd.gamPha")) == 32;
		}
		Assert.True(met);
		p.Frames(10);
		Assert.IsType<System.NotImplementedException>(p.Host.FirstException?.InnerException ?? p.Host.FirstException ?? new System.NotImplementedException());
		p.ExceptionExpected = true;	// the battle itself comes with its own issue
	}

	[Fact]
	public void PinchingApartZoomsTheFieldIn()
	{
		using var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		for (int i = 0; i < 12; i++)
		{
			var phase = i == 0 ? UnityEngine.TouchPhase.Began : UnityEngine.TouchPhase.Moved;
			UnityEngine.Input.SetTouches(new UnityEngine.Touch(0, new UnityEngine.Vector2(420 - 15 * i, 320), phase), new UnityEngine.Touch(1, new UnityEngine.Vector2(540 + 15 * i, 320), phase));
			p.Frames(1);
		}
		Assert.True(((float[])p.Get("layer_zoom"))[1] > 1f);
	}

	[Fact]
	public void WithThePadShownInOptionsHoldingItsRightSideWalks()
	{
		using var p = new Play();
		p.ToTitle();
		p.Tap(559, 547);
		p.Tap(559, 547);
		p.Until("方向键显示");
		p.Tap(480, 470);
		p.Tap(480, 470);
		Assert.Contains("方向键显示 显示", p.Screen);
		p.Host.Back();
		p.Until("新游戏");
		p.NewGame();
		p.Frames(20);
		int x = ((short[])p.Get("app.gchr_x"))[0];
		UnityEngine.Input.SetTouches(new UnityEngine.Touch(0, new UnityEngine.Vector2(100, 640 - 402), UnityEngine.TouchPhase.Began));
		p.Frames(12);
		UnityEngine.Input.SetTouches(new UnityEngine.Touch(0, new UnityEngine.Vector2(100, 640 - 402), UnityEngine.TouchPhase.Ended));
		p.Frames(2);
		Assert.True(((short[])p.Get("app.gchr_x"))[0] > x);
	}
}
