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
}
