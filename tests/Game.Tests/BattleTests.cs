// The battle: an encounter from the field, the commands, winning, losing and the golem's battle event.
using System;
using Xunit;

public class BattleTests
{
	static int I(Play p, string n) => Convert.ToInt32(p.Get(n));
	static short[] Hensu(Play p) => (short[])p.Get("app.scr_hensu");
	static int Hp(Play p, int i) => ((int[])p.Get("app.btl_chr_hp"))[i];

	// Runs frames until it is the hero's turn to choose a command (or the battle is over).
	internal static void UntilCommand(Play p)
	{
		for (int i = 0; i < 600 && I(p, "sd.gamPha") == 34 && !(I(p, "app.btl_pha") == 2 && ((short[])p.Get("sd.btl_act_que_tbl"))[0] == 0); i++) p.Frames(1);
	}

	// Taps command c of the ring (0 attack, 1 skill, 3 item, 4 defend, 5 auto battle), turning the ring to its page first.
	internal static void Command(Play p, int c)
	{
		if (I(p, "app.btl_com_roll") != c / 3) { p.Tap(165, 535); p.Frames(6); }
		p.Tap(318 + (c % 3) * 146, 490);
	}

	// Taps fighter i where the battle draws it: the first tap marks it, a tap on the marked one decides.
	internal static void TapFighter(Play p, int i)
	{
		for (int k = 0; k < 2 && (I(p, "app.btl_pha") == 6 || I(p, "app.btl_pha") == 7); k++)
			p.Tap(((short[])p.Get("sd.btl_chr_down_x"))[i], ((short[])p.Get("sd.btl_chr_down_y"))[i] - 60);
	}

	// Attacks the first enemy standing until the battle is won, then closes the result.
	internal static void Win(Play p)
	{
		for (int turn = 0; turn < 20 && I(p, "sd.gamPha") == 34 && I(p, "app.btl_pha") != 19; turn++)
		{
			UntilCommand(p);
			if (I(p, "app.btl_pha") != 2) break;
			Command(p, 0);
			int e = 1;
			while (Hp(p, e) <= 0) e++;
			TapFighter(p, e);
			p.Frames(20);
		}
		for (int i = 0; i < 30 && I(p, "sd.gamPha") == 34; i++) p.Tap(480, 300, 10);
	}

	// Attacks the golem until the hero falls and the game over question shows.
	static void Lose(Play p)
	{
		for (int turn = 0; turn < 20 && I(p, "sd.gamPha") == 34; turn++)
		{
			UntilCommand(p);
			if (I(p, "sd.gamPha") != 34) break;
			Command(p, 0);
			TapFighter(p, 1);
		}
		p.Until("重新开始战斗");
	}

	// A new game (with tactics t for every member, from the field menu's 战斗策略), walking the field until a random
	// encounter reaches the hero's first command.
	static Play Encounter(int t = -1)
	{
		var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		if (t >= 0)
		{
			p.Host.Menu();
			p.Frames(20);
			p.Tap(438, 138);
			p.Tap(438, 138);
			p.Tap(164, 136);
			p.Tap(164, 136);
			p.Tap(649, 179 + t * 100);
			p.Tap(649, 179 + t * 100);
			p.Host.Back();
			p.Frames(20);
			p.Host.Back();
			p.Frames(20);
		}
		for (int i = 0; i < 400 && I(p, "sd.gamPha") == 13; i++) { p.Host.Key(i % 40 < 20 ? "DownArrow" : "UpArrow"); p.Frames(2); }
		p.UntilPhase(34);
		UntilCommand(p);
		Assert.Equal(2, I(p, "app.btl_pha"));
		return p;
	}

	// A new game, then the golem's fight: talk to him from below and answer 打！.
	static Play Golem()
	{
		var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		Hensu(p)[1094] = 1;	// no random encounter on the way
		p.Talk(4, 25, 12, "我是原野的石像巨人");
		p.Frames(30);
		p.Tap(480, 550, 30);
		p.Tap(480, 550, 30);
		p.Tap(480, 514);
		p.Tap(480, 514);
		p.UntilPhase(34);
		return p;
	}

	[Fact]
	public void AWonEncounterGivesExperienceGoldAndALevelAndWritesHpBack()
	{
		using var p = Encounter();
		short[] h = Hensu(p);
		int level = h[738], gold = h[308];
		Win(p);
		p.UntilPhase(13);
		Assert.Equal(13, I(p, "sd.gamPha"));
		Assert.True(h[738] > level);
		Assert.True(h[308] > gold);
		Assert.Equal(Hp(p, 0), h[394]);
	}

	[Fact]
	public void TheHealSkillAndTheHerbEachTakeATurn()
	{
		using var p = Encounter();
		((int[])p.Get("app.btl_chr_hp"))[0] = 10;
		Command(p, 1);
		p.Until("治愈术");
		p.Tap(149, 139);
		p.Tap(149, 139);
		TapFighter(p, 0);
		UntilCommand(p);	// the skill is cast now and goes off at the hero's next turn
		UntilCommand(p);
		Assert.Equal(14 - 3, ((int[])p.Get("app.btl_chr_sp"))[0]);
		int hp = Hp(p, 0), herbs = ((sbyte[])p.Get("app.scr_flg"))[590];
		Command(p, 3);
		p.Until("药草");
		p.Tap(149, 139);
		p.Tap(149, 139);
		TapFighter(p, 0);
		p.Frames(90);
		Assert.Equal(herbs - 1, ((sbyte[])p.Get("app.scr_flg"))[590]);
		Assert.True(((int[])p.Get("app.btl_chr_hp_write"))[0] > hp - 10);
	}

	[Fact]
	public void DefendingHalvesTheDamageUntilTheNextTurn()
	{
		using var p = Golem();
		UntilCommand(p);
		int[] hp = (int[])p.Get("app.btl_chr_hp");
		hp[0] = 999;
		((int[])p.Get("app.btl_chr_hp_max"))[0] = 999;
		int before = hp[0];
		Command(p, 4);
		UntilCommand(p);
		int guarded = before - hp[0];
		Assert.Equal(0, ((int[])p.Get("app.btl_chr_flg"))[0] & 1);
		before = hp[0];
		Command(p, 0);
		TapFighter(p, 1);
		UntilCommand(p);
		int open = before - hp[0];
		Assert.InRange(guarded, open / 2 - 2, open / 2 + 2);
	}

	[Fact]
	public void EscapeLeavesAnEncounterEmptyHandedAndIsNotOfferedInTheGolemsFight()
	{
		using (var p = Encounter())
		{
			int gold = Hensu(p)[308];
			Assert.True((bool)p.Get("app.btl_esc_flg"));
			p.Tap(30, 200);
			p.UntilPhase(13);
			Assert.Equal(13, I(p, "sd.gamPha"));
			Assert.Equal(gold, Hensu(p)[308]);
		}
		using (var p = Golem())
			Assert.False((bool)p.Get("app.btl_esc_flg"));
	}

	[Fact]
	public void LosingOffersARetryThePaidContinueOnlyWithPointsAndTheTitle()
	{
		using var p = Golem();
		Lose(p);
		p.Tap(480, 270);
		p.Tap(480, 270);
		Assert.Equal(39, I(p, "sd.gamPha"));	// no points: the paid continue is refused
		p.Tap(480, 330);
		p.Tap(480, 330);
		p.UntilPhase(34);
		Assert.Equal(300, Hp(p, 1));	// the fight from its start
		Lose(p);
		((short[])p.Get("app.kakin_hensu"))[0] = 100;	// the test's own grant
		p.Tap(480, 270);
		p.Tap(480, 270);
		p.Until("确定支付吗");
		p.Tap(480, 330);
		p.Tap(480, 330);
		p.UntilPhase(34);
		p.Frames(5);
		Assert.True(Hp(p, 0) > 0);	// back on its feet in the same fight
		Assert.Equal(-100, I(p, "app.btl_shouhi_agp_num"));
		Lose(p);
		p.Tap(480, 390);
		p.Tap(480, 390);
		p.Until("新游戏");
	}

	[Fact]
	public void TheGolemsEventAtHalfHpShowsItsMessageAndTheFightGoesOn()
	{
		using var p = Golem();
		UntilCommand(p);
		((int[])p.Get("app.btl_chr_hp"))[1] = 20;
		((int[])p.Get("app.btl_chr_hp"))[0] = 999;
		Command(p, 0);
		TapFighter(p, 1);
		p.Until("石像巨人怒了");
		Assert.Equal(56, I(p, "sd.gamPha"));
		p.Tap(480, 300);	// the page turns by touch
		p.UntilPhase(34);
		Assert.Equal(34, I(p, "sd.gamPha"));
	}

	// Gives every enemy hp, so the fight lasts some turns.
	static void Tough(Play p, int hp)
	{
		foreach (string a in new[] { "app.btl_chr_hp", "app.btl_chr_hp_write", "app.btl_chr_hp_max" })
			for (int e = 1; e < I(p, "app.btl_chr_max"); e++) ((int[])p.Get(a))[e] = hp;
	}

	[Fact]
	public void AutoBattleFightsByTheMembersTacticsUntilATapTurnsItOff()
	{
		// 只管打就好, the new party's tactics: attacks only, to the result without a command.
		using (var p = Encounter())
		{
			Tough(p, 60);
			Command(p, 5);
			bool skill = false;
			for (int i = 0; i < 1500 && I(p, "app.btl_pha") != 19; i++) { p.Frames(1); skill |= p.Screen.Contains("火焰"); }
			Assert.Equal(19, I(p, "app.btl_pha"));
			Assert.False(skill);
		}
		// 全力迎战 set in the menu: the hero's fire skill; a tap hands the next turn back to the ring.
		using (var p = Encounter(0))
		{
			Tough(p, 200);
			Command(p, 5);
			p.Until("火焰", 1500);
			p.Tap(480, 300);
			UntilCommand(p);
			Assert.False((bool)p.Get("app.btl_auto_flg"));
			Assert.Equal(2, I(p, "app.btl_pha"));
		}
	}

	[Fact]
	public void TheGolemThrowsItsRockAtTheHero()
	{
		using var p = Golem();
		int[] hp = (int[])p.Get("app.btl_chr_hp");
		for (int i = 0; i < 3000 && (string)p.Get("app.btl_msg_log_tbl") != "投石"; i++)
		{
			if (I(p, "app.btl_pha") == 2 && ((short[])p.Get("sd.btl_act_que_tbl"))[0] == 0)
			{
				hp[0] = ((int[])p.Get("app.btl_chr_hp_max"))[0] = 999;
				Command(p, 4);
			}
			p.Frames(1);
		}
		Assert.Equal(172, I(p, "app.skillIdxSta"));
		UntilCommand(p);
		Assert.True(hp[0] < 999);
	}

	[Fact]
	public void AParalysedHeroLosesItsTurnsUntilTheStatusWearsOff()
	{
		using var p = Golem();
		UntilCommand(p);
		int[] hp = (int[])p.Get("app.btl_chr_hp"), stat = (int[])p.Get("app.btl_chr_stat");
		hp[0] = ((int[])p.Get("app.btl_chr_hp_max"))[0] = 999;
		stat[0] = 1024;	// paralysed, as an item or a skill leaves it: counter 2, cleared at its second turn
		((sbyte[][])p.Get("app.btl_stat_chk_start_cnt"))[0][2] = 2;
		((sbyte[][])p.Get("app.btl_stat_chk_max_cnt"))[0][2] = 2;
		Command(p, 4);
		p.Until("艾伦 无法行动");
		Assert.Equal(1024, stat[0] & 1024);
		UntilCommand(p);
		Assert.Equal(0, stat[0] & 1024);
		Assert.Equal(2, I(p, "app.btl_pha"));
	}

	[Fact]
	public void TheItemsOfAFightOfferTheHerbAndNotTheWing()
	{
		using var p = Encounter();
		Command(p, 3);
		p.Until("药草");
		Assert.DoesNotContain("传送之翼", p.Screen);
	}

	[Fact]
	public void AFoeThatFallsWithTheBladeEndMarkKeepsItsDeathDraw()
	{
		using var p = Encounter();
		int[] flg = (int[])p.Get("app.btl_chr_flg");
		for (int turn = 0; turn < 20 && Hp(p, 1) > 0 && I(p, "sd.gamPha") == 34; turn++)
		{
			UntilCommand(p);
			if (I(p, "app.btl_pha") != 2) break;
			flg[1] |= 0x02000000;	// as a skill of effect 60 leaves it
			Command(p, 0);
			TapFighter(p, 1);
			for (int i = 0; i < 60 && Hp(p, 1) > 0; i++) p.Frames(1);
		}
		Assert.Equal(0, Hp(p, 1));
		Assert.Equal(0x20, flg[1] & 0x20);	// the death draw runs while bit 0x20 stands
		Assert.NotEqual(0, flg[1] & 0x02000000);
	}
}
