// The shop, the arena's entry, the point shop, points billing, the review, the campaign, contact and news.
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

	// From the field: the system menu's point-shop link, which the failed crack check hides; the test passes the check in its own call.
	static Play PointShop(int points)
	{
		var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		SetCrack(p, 0);
		short[] kakin = (short[])p.Get("app.kakin_hensu");
		kakin[0] = (short)points;
		p.SystemMenu();
		p.Frames(20);
		p.Tap(480, 380);
		Decide(p);
		Decide(p);	// the first key press switches the pad on
		p.Frames(20);
		return p;
	}

	// The pad's decide button (the iCade button saved first, K down and P up), for what a tap only selects.
	static void Decide(Play p)
	{
		p.Host.Key("K");
		p.Host.Frame();
		p.Host.Key("P");
		p.Frames(10);
	}

	static void SetCrack(Play p, int v)
	{
		const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
		object sd = typeof(gameSystem).GetField("shared_data", all).GetValue(p.Host.Game);
		var f = sd.GetType().GetField("crack_flg", all);
		f.SetValue(sd, System.Convert.ChangeType(v, f.FieldType));
	}

	[Fact]
	public void ThePointShopSpendsPointsAndRefusesWithoutThem()
	{
		using var p = PointShop(15);
		p.Tap(480, 120);
		p.Until("进入购买画面");
		p.Tap(480, 360);
		p.Until("离开");
		p.Tap(480, 310);
		p.Until("购买稀有道具");
		p.Tap(900, 600);
		int herbs = Herbs(p);
		p.Tap(149, 124);
		p.Until("总计");
		p.Tap(640, 345);
		p.Tap(640, 345);
		Assert.Equal(5, ((short[])p.Get("app.kakin_hensu"))[0]);
		Assert.Equal(herbs + 1, Herbs(p));
		p.Tap(149, 124);
		Assert.Equal(0, System.Convert.ToInt32(p.Get("app.shop_sel_flg")));
		Assert.Equal(5, ((short[])p.Get("app.kakin_hensu"))[0]);
	}

	// Answers yes in the point menu's question, then saves in slot 1: every plugin action saves first.
	static void YesThenSave(Play p, int y)
	{
		p.Tap(480, y);
		p.Tap(480, y);
		p.Until("无数据");
		p.Tap(480, 160);
		p.Until("要在 1 号存档保存吗");
		p.Tap(312, 292);
		p.Tap(480, 320);
		p.Frames(20);
	}

	[Fact]
	public void BuyingPointsSavesThenTheUnpaidBillingLeavesTheBalance()
	{
		using var p = PointShop(15);
		Binding.calls.Clear();
		p.Tap(480, 182);
		p.Tap(480, 182);
		YesThenSave(p, 460);
		Assert.Contains("priritec_point_buy", Binding.calls);
		Assert.Equal(0, System.Convert.ToInt32(p.Get("kakin_req_flg")));
		Assert.Equal(15, ((short[])p.Get("app.kakin_hensu"))[0]);
	}

	[Fact]
	public void TheReviewRowIsHiddenByTheFailedCrackCheckAndOpensTheStoreWhenPassed()
	{
		using var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		Assert.Equal(1, System.Convert.ToInt32(p.Get("sd.crack_flg")));
		p.SystemMenu();
		p.Frames(20);
		Assert.DoesNotContain("进入特殊商店", p.Screen);
		p.Host.Back();
		p.Frames(30);
		p.Host.Back();
		p.Frames(30);
		using var q = PointShop(0);
		Assert.Contains("写篇反馈", q.Screen);
		int opened = UnityEngine.Application.openedURLs.Count;
		q.Tap(480, 386 + 40);
		q.Tap(480, 386 + 40);
		YesThenSave(q, 360);
		Assert.Equal(opened + 1, UnityEngine.Application.openedURLs.Count);
		Assert.StartsWith("market://details?id=", UnityEngine.Application.lastURL);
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
