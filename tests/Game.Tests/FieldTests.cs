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
		// The player's column is found through plyIdx rather than a fixed 0, so the check holds
		// even when the player is not the first character.
		int plyIdx = System.Convert.ToInt32(p.Get("app.plyIdx"));
		int x = System.Convert.ToInt32(((short[])p.Get("app.gchr_x"))[plyIdx]);
		for (int i = 0; i < 8; i++) { p.Host.Key("RightArrow"); p.Frames(2); }
		Assert.True(System.Convert.ToInt32(((short[])p.Get("app.gchr_x"))[plyIdx]) > x);
		Assert.Contains("map_00", p.Screen);
	}

	// A new game, then the traveller right of the start, tapped until his gift's words show.
	internal static Play TravellersGift()
	{
		var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		// 1320 is 22 * 60, the traveller's column on the same scale as the 14 * 60 and 30 * 60
		// positions elsewhere. The 40-press cap ends the walk if x never gets there.
		for (int i = 0; i < 40 && ((short[])p.Get("app.gchr_x"))[0] < 1320; i++) { p.Host.Key("RightArrow"); p.Frames(2); }
		p.Frames(10);
		p.Host.Key("UpArrow");
		p.Frames(6);
		p.TapCharacter(1);
		p.Until("送上50点数", 300);
		return p;
	}

	[Fact]
	public void TappingAPersonTalksAndTheirKpAddGrantsPointsOnce()
	{
		using var p = TravellersGift();
		Assert.Equal(50, ((short[])p.Get("app.kakin_hensu"))[0]);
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
			// The two fingers start 120 apart around x 480, and each moves 15 further out per
			// frame. By i = 11 they sit at 255 and 705, 450 apart.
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
		// Subtracting from 640 turns the top-based 402 that taps use into Unity's bottom-based
		// touch y of 238. The finger is held there for 12 frames before the touch ends.
		UnityEngine.Input.SetTouches(new UnityEngine.Touch(0, new UnityEngine.Vector2(100, 640 - 402), UnityEngine.TouchPhase.Began));
		p.Frames(12);
		UnityEngine.Input.SetTouches(new UnityEngine.Touch(0, new UnityEngine.Vector2(100, 640 - 402), UnityEngine.TouchPhase.Ended));
		p.Frames(2);
		Assert.True(((short[])p.Get("app.gchr_x"))[0] > x);
	}
}
