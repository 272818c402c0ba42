// The shop, the arena, the point shop and review closed by the failed crack check, the campaign, contact and news.
using Xunit;

public class ShopTests
{
	// Talks to the town's character n standing at (cx, cy), then lets the words settle.
	static void Talk(Play p, int cx, int cy, int n, string text)
	{
		p.Talk(n, cx, cy, text);
		p.Frames(30);
	}

	// The shopkeeper's question, then choice y (480 buy, 550 sell: the first tap picks, a tap on the picked one decides); the screen that opens drops the first touch.
	static void Shop(Play p, int y)
	{
		Talk(p, 16, 8, 4, "道具店");
		p.Tap(480, 550);
		p.Until("不要");
		p.Frames(30);
		if (y != 480) p.Tap(480, y);
		p.Hold(480, y);
		p.Frames(30);
		p.Tap(900, 600);
	}

	static int Gold(Play p) => ((short[])p.Get("app.scr_hensu"))[308];
	static int Herbs(Play p) => ((sbyte[])p.Get("app.scr_flg"))[590];

	[Fact]
	public void BuyingSpendsGoldAndGivesTheItemAndIsRefusedWithoutGold()
	{
		using var p = TownTests.InTown();
		Shop(p, 480);
		p.Until("购买");
		int herbs = Herbs(p);
		p.Tap(149, 124);
		p.Until("购买多少");
		p.Tap(640, 345);
		p.Tap(640, 345);
		Assert.Equal(290, Gold(p));
		Assert.Equal(herbs + 1, Herbs(p));
		((short[])p.Get("app.scr_hensu"))[308] = 5;
		p.Tap(149, 124);
		Assert.DoesNotContain("购买多少", p.Screen);
		Assert.Equal(0, System.Convert.ToInt32(p.Get("app.shop_sel_flg")));
		Assert.Equal(herbs + 1, Herbs(p));
	}

	[Fact]
	public void SellingPaysHalfThePrice()
	{
		using var p = TownTests.InTown();
		Shop(p, 550);
		p.Tap(480, 550);
		p.Frames(20);
		p.Until("出售");
		int herbs = Herbs(p);
		p.Tap(900, 600);
		p.Tap(149, 124);
		p.Until("总计");
		p.Tap(640, 345);
		p.Tap(640, 345);
		Assert.Equal(305, Gold(p));
		Assert.Equal(herbs - 1, Herbs(p));
		p.Host.Back();
		p.Until("謝謝");
	}

	// The arena master's cups, the bronze cup picked and its normal level shown.
	static void BronzeCup(Play p)
	{
		Talk(p, 19, 8, 5, "闘技場");
		p.Tap(480, 550);
		p.Until("确定要挑战该试炼吗");
		p.Tap(900, 600);
		p.Tap(150, 200);
		p.Until("费用：   50 金币");
	}

	[Fact]
	public void TheArenaRefusesTheFeeWithoutGoldThenTakesItAndRunsTheCupsRoundsInOrderBeforeThePrize()
	{
		using var p = TownTests.InTown();
		short[] hensu = (short[])p.Get("app.scr_hensu");
		BronzeCup(p);
		hensu[308] = 10;
		p.Tap(100, 470);
		Assert.Equal(2, System.Convert.ToInt32(p.Get("app.selGrp")));	// the question: take up this cup and level?
		p.Tap(300, 285);
		Assert.Equal(3, System.Convert.ToInt32(p.Get("app.selGrp")));	// the notice: not enough gold
		Assert.Equal(10, Gold(p));
		hensu[308] = 300;
		p.Tap(480, 300);
		p.Tap(100, 470);
		p.Tap(300, 285);
		p.Until("比賽開始");
		Assert.Equal(250, Gold(p));
		Assert.Equal(0, hensu[18]);
		Assert.Equal(0, hensu[19]);
		Assert.Equal(1, ((sbyte[])p.Get("app.scr_flg"))[137]);
		int herbs = Herbs(p);
		string[] rounds = { "第一回合　史莱姆队", "第二回合　蝙蝠群", "第三回合　狼群", "最終回合　魔物联军" };
		short[] groups = { 3, 4, 5, 1 };
		for (int r = 0; r < 4; r++)
		{
			for (int i = 0; i < 5 && !p.Screen.Contains(rounds[r]); i++) p.Tap(480, 550, 30);
			Assert.Contains(rounds[r], p.Screen);
			Assert.Equal(herbs, Herbs(p));
			for (int i = 0; i < 5 && System.Convert.ToInt32(p.Get("sd.gamPha")) == 13; i++) p.Tap(480, 550, 30);
			p.UntilPhase(34);
			Assert.Equal(groups[r], hensu[317]);
			BattleTests.Win(p);
			p.UntilPhase(13);
		}
		p.Until("優勝");
		p.Frames(30);
		p.Tap(480, 550, 30);
		p.Until("獎品");
		Assert.Equal(herbs + 1, Herbs(p));	// the prize
		Assert.Equal(0, hensu[261]);
	}

	[Fact]
	public void AfterATouchOnADifficultyTheKeysStopBeforeALockedOne()
	{
		using var p = TownTests.InTown();
		((sbyte[])p.Get("app.scr_flg"))[120] = 1;	// the bronze cup's second difficulty open, its third still locked
		BronzeCup(p);
		p.Tap(400, 470);
		Assert.Equal(1, System.Convert.ToInt32(p.Get("app.selMnu")));
		p.Host.Key("DownArrow");
		p.Frames(10);
		Assert.Equal(0, System.Convert.ToInt32(p.Get("app.selMnu")));	// past the last open one the cursor wraps to the first
	}

	[Fact]
	public void TheFailedCrackCheckKeepsThePointShopLinkTheReviewRowAndTheListButtonClosed()
	{
		using var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		Assert.Equal(1, System.Convert.ToInt32(p.Get("sd.crack_flg")));
		p.SystemMenu();
		p.Frames(20);
		Assert.DoesNotContain("进入特殊商店", p.Screen);
		p.Tap(480, 380);
		p.Tap(480, 380);
		Assert.Equal(0, System.Convert.ToInt32(p.Get("app.kakin_shop_flg")));	// the point menu, with its review row, stays shut
		p.Host.Back();
		p.Frames(30);
		p.Host.Back();
		p.Frames(30);
		short[] hensu = (short[])p.Get("app.scr_hensu");
		hensu[277] = 9;	// a script's list button, \G(G=9): the point menu at its review row
		hensu[276] = 2;
		p.Frames(10);
		Assert.Equal(1, hensu[276]);
		Assert.Equal(0, hensu[277]);
		Assert.Equal(0, System.Convert.ToInt32(p.Get("app.kakin_shop_flg")));
		Assert.DoesNotContain("写篇反馈", p.Screen);
	}

	[Fact]
	public void TheCampaignGivesFiftyPointsOnceAndContactAndNewsReachThePlugin()
	{
		using var p = new Play();
		p.ToTitle();
		Assert.Contains(Binding.calls, c => c.StartsWith("news_req"));
		sbyte[] sys = (sbyte[])p.Get("sd.sys_save");
		sys[37] = 2;
		p.Frames(10);
		Binding.calls.Clear();
		int sx = System.Convert.ToInt32(p.Get("screen_ofx"));
		p.Tap(94 - sx, 24);
		p.Until("Facebook");
		p.Tap(480, 514);
		p.Tap(480, 514);
		p.Until("新游戏");
		Assert.Equal(50, ((short[])p.Get("app.kakin_hensu"))[0]);
		Assert.Contains(Binding.calls, c => c.StartsWith("jump_web_page2"));
		Assert.Contains("news_release", Binding.calls);
		Assert.Equal(99, sys[37]);
		Assert.DoesNotContain("新消息", p.Screen);
		p.Tap(sx + 960 - 94, 24);
		p.Tap(sx + 960 - 94, 24);
		p.Frames(20);
		Assert.Contains(Binding.calls, c => c.StartsWith("otoiawase_req"));
	}
}
