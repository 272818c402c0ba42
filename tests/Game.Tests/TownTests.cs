// The town: a person with a question, the inn, the way out; the world map view.
using Xunit;

public class TownTests
{
	internal static Play InTown()
	{
		var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		// Walking to (20, 10) on the field enters the town, whose map name map_01 must then
		// appear.
		p.WalkTo(20, 10);
		p.Until("map_01", 120);
		p.Frames(20);
		return p;
	}

	[Fact]
	public void TheVillagersQuestionBranchesOnTheAnswer()
	{
		using var p = InTown();
		p.WalkTo(14, 13);
		p.Host.Key("UpArrow");
		p.Frames(6);
		p.TapCharacter(1);
		p.Until("早上好");
		p.Frames(30);
		p.Tap(480, 550);
		p.Until("要不要去外面的原野看看");
		p.Frames(30);
		p.Tap(480, 550);
		p.Until("不要");
		p.Frames(30);
		// Row 586 is the second answer, the no, while row 512 picks the first answer.
		p.Tap(480, 586);
		p.Tap(480, 586);
		p.Until("那也好");
	}

	[Fact]
	public void TheInnSpendsGoldAndRestoresHp()
	{
		using var p = InTown();
		p.WalkTo(14, 13);
		p.WalkTo(6, 13);
		p.WalkTo(6, 6);
		p.Host.Key("UpArrow");
		p.Frames(6);
		short[] hensu = (short[])p.Get("app.scr_hensu");
		// Slot 394 is dropped to 10 so that the stay must raise it back to the value in slot 395.
		hensu[394] = 10;
		p.TapCharacter(2);
		p.Until("旅店");
		p.Frames(30);
		p.Tap(480, 550);
		p.Until("不住");
		p.Frames(30);
		// Row 512 takes the first answer and stays the night.
		p.Tap(480, 512);
		p.Until("好好休息");
		// After the stay, slot 308 reads 290.
		Assert.Equal(290, hensu[308]);
		Assert.Equal(hensu[395], hensu[394]);
	}

	[Fact]
	public void TheWorldMapOpensFromTheFieldAndCloses()
	{
		using var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		p.Tap(900, 140);
		p.Until("世界地图");
		p.Frames(20);
		p.Host.Back();
		// Waits up to 60 frames for the field phase 13 after the map is closed.
		for (int i = 0; i < 60 && System.Convert.ToInt32(p.Get("sd.gamPha")) != 13; i++) p.Frames(1);
		Assert.Equal(13, System.Convert.ToInt32(p.Get("sd.gamPha")));
		p.Frames(5);
		Assert.DoesNotContain("返回", p.Screen);	// the map's back button went with it
	}
}
