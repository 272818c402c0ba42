// The end of the story, the clear save, return to title and quitting.
using Xunit;

public class EndingTests
{
	// Turns message pages until the event is over.
	static void CloseTalk(Play p)
	{
		// The loop stops after six taps even if slot 3 of scr_hensu stays nonzero, so a talk that
		// never closes cannot hang the run; the Until calls that follow then fail instead.
		for (int i = 0; i < 6 && ((short[])p.Get("app.scr_hensu"))[3] != 0; i++) p.Tap(480, 550, 30);
	}

	// Asks the person at the end of the journey and answers on the choice row at y.
	static void Ask(Play p, int y)
	{
		p.Talk(3, 18, 12, "旅行辛苦了");
		p.Frames(30);
		p.Tap(480, 550);
		p.Until("要在此完成旅行");
		p.Frames(30);
		p.Tap(480, 550);
		p.Until("回到最初");
		p.Frames(30);
		// Each choice row takes two taps at the same y: the first puts the cursor on the row and
		// the second decides. The title's load entry shows the same pattern in StartTests.
		p.Tap(480, y);
		p.Tap(480, y);
	}

	[Fact]
	public void TheEndOfTheJourneyShowsTheStoryTextAndTheClearSaveCarriesOver()
	{
		using var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		p.Talk(1, 22, 12, "送上50点数");
		CloseTalk(p);
		// Row 485 picks the answer that ends the journey. The title-return case below answers on
		// row 605 and is sent back to the start.
		Ask(p, 485);
		p.Until("故事的尾声");
		CloseTalk(p);
		p.Until("就这样，漫长的旅途结束了。");
		Assert.Equal(43, System.Convert.ToInt32(p.Get("sd.gamPha")));
		p.Until("存档前添加一个 ◆ 的记号", 900);
		p.Frames(20);
		p.Tap(480, 320);
		p.Until("无数据");
		p.Tap(480, 160);
		p.Until("要在 1 号存档保存吗");
		// Confirms saving in slot 1. 312,292 is the yes button of the confirm dialogs here, and
		// 612,292 is no, as the quit case shows.
		p.Tap(312, 292);
		p.Until("◆Green Plains");
		p.Tap(480, 320, 30);
		p.Host.Back();
		p.Until("要返回标题吗");
		p.Tap(312, 292);
		p.Tap(312, 292);
		p.Until("新游戏");
		for (int i = 0; i < 3 && !p.Screen.Contains("读取"); i++) p.Tap(711, 427);
		p.Until("◆Green Plains");
		p.Frames(10);
		p.Tap(480, 160);
		p.Until("读取第 1 存档吗");
		p.Tap(312, 292);
		// After the load the game is back in phase 13, the field phase that a new game also
		// reaches.
		p.UntilPhase(13);
		Assert.Equal(13, System.Convert.ToInt32(p.Get("sd.gamPha")));
		// Both slots read back as 1 after the load, which shows that the clear save carried its
		// values past the title.
		Assert.Equal(1, ((short[])p.Get("app.scr_hensu"))[90]);
		Assert.Equal(1, ((sbyte[])p.Get("app.scr_flg"))[150]);
	}

	[Fact]
	public void TheSystemMenuAndTheEndCodeOfAScriptReturnToTheTitle()
	{
		using var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		p.SystemMenu();
		p.Tap(798, 192);
		p.Hold(798, 192);
		p.Until("要返回标题吗");
		p.Tap(312, 292);
		p.Tap(312, 292);
		p.Until("新游戏");
		p.Tap(400, 427);
		p.Tap(400, 427);
		p.Until("是");
		p.Tap(239, 427);
		p.Tap(239, 427);
		p.Until("请选择游戏难度");
		p.Tap(559, 427);
		p.UntilPhase(13);
		p.Frames(20);
		Ask(p, 605);
		p.Until("好，回到最初");
		CloseTalk(p);
		p.Until("新游戏");
	}

	[Fact]
	public void TheBackKeyInTheFieldOffersTheQuitDialogWhoseNoStaysAndYesQuits()
	{
		using var p = new Play();
		p.ToTitle();
		p.NewGame();
		p.Frames(20);
		p.Host.Back();
		p.Until("要结束游戏吗");
		p.Tap(612, 292);
		p.Tap(612, 292);
		p.Frames(10);
		Assert.DoesNotContain("要结束游戏吗", p.Screen);
		Assert.False(p.Host.Quit);
		p.Host.Back();
		p.Until("要结束游戏吗");
		p.Tap(312, 292);
		p.Tap(312, 292);
		Assert.True(p.Host.Quit);
	}
}
