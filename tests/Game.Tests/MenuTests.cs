// The field menu: items (healing, warp), equipment.
using Xunit;

public class MenuTests
{
	static Play InMenu()
	{
		var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		p.Host.Menu();
		p.Frames(20);
		return p;
	}

	[Fact]
	public void AHerbHealsAPartyMemberAndIsUsedUpButAFullHpTargetIsRefused()
	{
		using var p = InMenu();
		short[] hensu = (short[])p.Get("app.scr_hensu");
		// Slot 394 is lowered to 20 so the herb has room to heal. The assertion then expects it to
		// rise to the value in slot 395.
		hensu[394] = 20;
		p.Tap(78, 138);
		p.Until("药草");
		p.Tap(149, 139);
		p.Until("要对哪位角色使用");
		p.Tap(95, 570);
		p.Frames(20);
		Assert.Equal(hensu[395], hensu[394]);
		// Using the herb again on the now full target must be refused with the maximum message.
		p.Tap(149, 139);
		p.Tap(95, 570);
		p.Until("已达到最大值");
	}

	[Fact]
	public void TheWingWarpsThePartyToTheTown()
	{
		using var p = InMenu();
		p.Tap(78, 138);
		p.Until("药草");
		p.Tap(259, 139);
		p.Tap(259, 139);
		p.Until("点击落脚点的标志传送过去");
		p.Frames(20);
		p.Tap(191, 32);
		p.Until("确定要去那里吗");
		p.Tap(312, 292);
		// Waits frame by frame, at most 300 frames, for the leader's x to reach 14 * 60 = 840. The
		// assert after it fails if the warp never lands.
		for (int i = 0; i < 300 && ((short[])p.Get("app.gchr_x"))[0] != 14 * 60; i++) p.Frames(1);
		Assert.Equal(14 * 60, ((short[])p.Get("app.gchr_x"))[0]);
	}

	[Fact]
	public void TheQuestListAndThePlayRecordsOpenFromTheMenu()
	{
		using var p = InMenu();
		p.Tap(798, 138);
		p.Tap(798, 138);
		p.Until("没有可以执行的任务");
		p.Host.Back();
		p.Frames(20);
		p.Tap(798, 318);
		p.Tap(798, 318);
		p.Tap(618, 192);
		p.Tap(618, 192);
		p.Until("游戏统计");
		Assert.Contains("打开宝箱数", p.Screen);
	}

	[Fact]
	public void TheHealSkillRestoresThirtyPercentOfHp()
	{
		using var p = InMenu();
		short[] hensu = (short[])p.Get("app.scr_hensu");
		hensu[394] = 20;
		p.Tap(258, 138);
		p.Tap(258, 138);
		p.Tap(95, 570);
		p.Tap(95, 570);
		p.Until("治愈术");
		p.Tap(149, 139);
		p.Until("要对哪位角色使用");
		p.Tap(95, 570);
		p.Tap(95, 570, 20);
		// Starting from 20, the skill must add 12 here, giving 32.
		Assert.Equal(32, hensu[394]);
	}

	[Fact]
	public void MovingTheLeaderToTheBackRowIsKept()
	{
		using var p = InMenu();
		short[] hensu = (short[])p.Get("app.scr_hensu");
		p.Tap(438, 318);
		p.Tap(438, 318);
		p.Until("选择一位角色");
		p.Tap(104, 186);
		p.Until("选择要站的位置");
		p.Tap(274, 186);
		p.Tap(274, 186);
		// Slot 538 must read 1 once the leader has been put in the back row.
		Assert.Equal(1, hensu[538]);
	}

	[Fact]
	public void UnequippingTheSwordTakesItsStrengthAway()
	{
		using var p = InMenu();
		short[] hensu = (short[])p.Get("app.scr_hensu");
		p.Tap(258, 318);
		p.Tap(258, 318);
		p.Frames(10);
		p.Tap(95, 570);
		p.Until("没有任何装备");
		p.Tap(581, 145);
		p.Until("铁剑");
		p.Tap(149, 139);
		p.Until("武器     铁剑");
		// Slot 928 reads 3 with the iron sword equipped and 0 after it is taken off.
		Assert.Equal(3, hensu[928]);
		p.Tap(581, 145);
		p.Until("卸下当前的装备");
		p.Tap(149, 139);
		p.Until("武器     无");
		Assert.Equal(0, hensu[928]);
	}

	[Fact]
	public void TheFirstHelpPageTurnsToItsLastLines()
	{
		using var p = InMenu();
		p.Tap(618, 318);
		p.Tap(618, 318);
		p.Until("基本操作");
		p.Tap(240, 157);
		p.Until("点击按钮进行选择和确定");
		// These last lines are off the page until the turn button at 924,600 is tapped.
		Assert.DoesNotContain("方向键、滑动和缩放的设置", p.Screen);
		p.Tap(924, 600);
		Assert.Contains("方向键、滑动和缩放的设置", p.Screen);
	}
}
