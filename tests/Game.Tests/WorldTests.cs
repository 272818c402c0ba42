// The town's people: the companion who joins, the quests, the story log, the coachman's ride.
using System;
using Xunit;

public class WorldTests
{
	/// <summary>
	/// I, Hensu and Flags read a named value as an int, or as the short and sbyte script arrays.
	/// </summary>
	static int I(Play p, string n) => Convert.ToInt32(p.Get(n));
	static short[] Hensu(Play p) => (short[])p.Get("app.scr_hensu");
	static sbyte[] Flags(Play p) => (sbyte[])p.Get("app.scr_flg");

	// Talks to the town's character n at (cx, cy) and turns its pages with taps.
	static void Talk(Play p, int n, int cx, int cy, string text, int pages)
	{
		p.Talk(n, cx, cy, text);
		p.Frames(30);
		for (int i = 0; i < pages; i++) p.Tap(480, 550, 30);
	}

	// The menu's story log (0) or quest list (1).
	static void Memo(Play p, int quests)
	{
		p.Host.Menu();
		p.Frames(20);
		// x = 618 + quests * 180 puts 0 on the log button at 618 and 1 on the quest button at 798.
		p.Tap(618 + quests * 180, 138);
		p.Tap(618 + quests * 180, 138);
		p.Frames(20);
	}

	[Fact]
	public void LinaJoinsTheFormationSwapsTheTwoAndBothFight()
	{
		using var p = TownTests.InTown();
		short[] h = Hensu(p);
		Talk(p, 6, 9, 10, "我是莉娜", 3);
		// After she joins, slots 269 to 271 read 0, 1 and -1.
		Assert.Equal(new short[] { 0, 1, -1 }, new[] { h[269], h[270], h[271] });
		Assert.Equal(0, ((int[])p.Get("app.gchr_flg"))[6] & 1);	// she has left her place
		p.Host.Menu();
		p.Frames(20);
		p.Tap(438, 318);
		p.Tap(438, 318);
		p.Until("选择一位角色");
		p.Tap(104, 186);
		p.Until("选择要站的位置");
		p.Tap(104, 266);
		p.Tap(104, 266);
		Assert.Contains("莉娜 艾伦", p.Screen);
		// The swap shows as 1, 0 in the first two slots.
		Assert.Equal(new short[] { 1, 0 }, new[] { h[269], h[270] });
		p.Host.Back();
		p.Frames(20);
		p.Host.Back();
		p.Frames(20);
		p.WalkTo(11, 17);
		p.Until("map_00", 200);
		p.Frames(20);
		// Down and up alternate every 20 presses, at most 400 presses, while the phase is still
		// field 13. Phase 34 must start from this.
		for (int i = 0; i < 400 && I(p, "sd.gamPha") == 13; i++) { p.Host.Key(i % 40 < 20 ? "DownArrow" : "UpArrow"); p.Frames(2); }
		p.UntilPhase(34);
		Assert.Equal(2, I(p, "sd.btl_ply_max"));
		int[] hp = (int[])p.Get("app.btl_chr_hp");
		// The battle gets at most 20 turns. Each turn waits up to 600 frames for phase 2, which
		// takes commands, or 19, the battle's end, and breaks on anything else.
		for (int turn = 0; turn < 20 && I(p, "app.btl_pha") != 19; turn++)
		{
			for (int i = 0; i < 600 && I(p, "app.btl_pha") != 2 && I(p, "app.btl_pha") != 19; i++) p.Frames(1);
			if (I(p, "app.btl_pha") != 2) break;
			BattleTests.Command(p, 0);
			// With two party fighters asserted above, the search starts at index 2 and skips any
			// fighter whose hp is 0 or less.
			int e = 2;
			while (hp[e] <= 0) e++;
			BattleTests.TapFighter(p, e);
		}
		p.Until("等级提升");
		Assert.Contains("莉娜", p.Screen);
		Assert.Contains("艾伦", p.Screen);
	}

	[Fact]
	public void TheInnkeepersHerbQuestIsGivenListedAndFinishedForAHerb()
	{
		using var p = TownTests.InTown();
		sbyte[] f = Flags(p);
		p.WalkTo(14, 13);
		p.WalkTo(6, 13);
		Talk(p, 2, 6, 5, "旅店", 1);
		p.Until("不住");
		p.Frames(30);
		p.Tap(480, 586);
		p.Tap(480, 586);
		p.Until("下次再来");
		p.Frames(30);
		p.Tap(480, 550);
		p.Tap(480, 550);
		p.Until("薬草用完了");
		p.Frames(30);
		p.Tap(480, 550, 30);
		p.Tap(480, 550, 30);
		// Flag 485 reads 1 once the quest is given and 2 once a herb is handed over. The hand-over
		// also lowers flag 590 by one.
		Assert.Equal(1, f[485]);
		Memo(p, 1);
		Assert.Contains("寻找药草", p.Screen);
		Assert.Contains("带回一个药草", p.Screen);
		Assert.DoesNotContain("已解决", p.Screen);
		p.Host.Back();
		p.Frames(20);
		p.Host.Back();
		p.Frames(20);
		int herbs = f[590];
		p.TapCharacter(2);
		p.Until("是薬草");
		p.Frames(30);
		p.Tap(480, 550, 30);
		p.Tap(480, 550, 30);
		Assert.Equal(2, f[485]);
		Assert.Equal(herbs - 1, f[590]);
		Memo(p, 1);
		Assert.Contains("已解决", p.Screen);
	}

	[Fact]
	public void TheStoryLogHoldsThePrologueAndNoBlankEntryAfterTheTravellersGift()
	{
		using var p = FieldTests.TravellersGift();
		p.Tap(480, 550, 30);
		p.Tap(480, 550, 30);
		Memo(p, 0);
		Assert.Contains("序章", p.Screen);
		Assert.Contains("艾伦踏上了旅途", p.Screen);
		// A count of one means the gift left no blank entry behind.
		Assert.Equal(1, I(p, "app.have_item_list_max"));
	}

	[Fact]
	public void TheCoachmansRideTakesThePartyToTheField()
	{
		using var p = TownTests.InTown();
		Talk(p, 8, 17, 5, "要不要坐馬車去原野", 1);
		p.Until("不要");
		p.Frames(30);
		p.Tap(480, 512);
		p.Tap(480, 512);
		p.Until("出發");
		p.Frames(30);
		p.Tap(480, 550, 30);
		p.Until("map_00", 200);
		p.Frames(30);
		// The ride ends on the field at (30, 20) scaled by 60, with slot 299 back at 0.
		Assert.Equal(0, Hensu(p)[299]);
		Assert.Equal(30 * 60, ((short[])p.Get("app.gchr_x"))[0]);
		Assert.Equal(20 * 60, ((short[])p.Get("app.gchr_y"))[0]);
	}
}
