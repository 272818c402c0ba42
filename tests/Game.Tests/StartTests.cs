// The start: first-run download, logo and movie, the title menu and its entries, the record store.
using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstStartDownloadsThePacksAndReachesTheTitleMenu()
	{
		using var p = new Play();
		p.ToTitle();
		Assert.Contains("载入游戏", p.Screen);
		// The downloaded packs land under the storage path, and the movie count shows that the
		// opening movie played.
		Assert.True(File.Exists(Path.Combine(p.Storage, "data42_04.bin")));
		Assert.True(UnityEngine.Handheld.movieCount > 0);
	}

	[Fact]
	public void ASecondStartReadsTheSavedPackMarkerAndNeedsNoServer()
	{
		string storage;
		using (var p = new Play()) { p.ToTitle(); storage = p.Storage; }
		// Packs is static, so its request count spans both starts. An unchanged count means the
		// second start asked the server for nothing.
		int asked = Play.Packs.Requests.Count;
		using var q = new Play(storage);
		q.Until("新游戏");
		Assert.Equal(asked, Play.Packs.Requests.Count);
	}

	[Fact]
	public void APackWithAWrongMd5IsOfferedForDownloadAgain()
	{
		string storage;
		using (var p = new Play()) { p.ToTitle(); storage = p.Storage; }
		// Overwriting pack 02 makes its MD5 differ, so the next start must offer a new download.
		// That download must restore the served content.
		File.WriteAllText(Path.Combine(storage, "data42_02.bin"), "damaged");
		using var q = new Play(storage);
		q.Until("重新下载");
		q.Tap(480, 310);
		q.Until("数据下载完成");
		Assert.Equal("placeholder pack 02\n", File.ReadAllText(Path.Combine(storage, "data42_02.bin")));
	}

	[Fact]
	public void CancellingTheDownloadLeadsToTheQuitScreen()
	{
		using var p = new Play();
		p.Until("下载到移动设备");
		// The two taps at 480,430 cancel the download, and the tap at 480,420 answers the screen
		// that follows. Host.Quit must then be set.
		p.Tap(480, 430);
		p.Tap(480, 430);
		p.Frames(10);
		p.Tap(480, 420, 10);
		Assert.True(p.Host.Quit);
	}

	[Fact]
	public void LoadWithNoSaveIsRefused()
	{
		using var p = new Play();
		p.ToTitle();
		int title = System.Convert.ToInt32(p.Get("sd.gamPha"));
		p.Tap(559, 427);
		Assert.Equal(1, System.Convert.ToInt32(p.Get("app.selNum")));	// the cursor is on load
		p.Tap(559, 427, 20);
		Assert.Equal(title, System.Convert.ToInt32(p.Get("sd.gamPha")));	// and the tap that decides is refused
		Assert.Contains("新游戏", p.Screen);
	}

	[Fact]
	public void TheBackKeyOpensTheQuitDialogAndYesQuits()
	{
		using var p = new Play();
		p.ToTitle();
		p.Host.Back();
		p.Until("要结束游戏吗");
		p.Tap(312, 292);
		p.Tap(312, 292);
		Assert.True(p.Host.Quit);
	}

	[Fact]
	public void LeftIdleTheTitleReplaysTheMovie()
	{
		using var p = new Play();
		p.ToTitle();
		int movies = UnityEngine.Handheld.movieCount;
		// The title gets 3300 idle frames, after which it must show again with a higher movie
		// count.
		p.Frames(3300);
		p.Until("新游戏");
		Assert.True(UnityEngine.Handheld.movieCount > movies);
	}

	[Fact]
	public void HelpOpensFromTheTitleShowsAPageAndReturns()
	{
		using var p = new Play();
		p.ToTitle();
		p.Tap(239, 547);
		p.Tap(239, 547);
		p.Until("基本操作");
		p.Tap(240, 157);
		p.Tap(240, 157);
		p.Until("点击按钮进行选择和确定");
		// Each back key leaves one level: first the page, then the help list.
		p.Host.Back();
		p.Until("基本操作");
		p.Host.Back();
		p.Until("新游戏");
	}

	[Fact]
	public void AVolumeChangedInOptionsIsKeptAtTheNextStart()
	{
		string storage;
		using (var p = new Play())
		{
			p.ToTitle();
			p.Tap(559, 547);
			p.Tap(559, 547);
			p.Until("方向键显示");
			p.Frames(10);
			// Three presses of the left arrow lower the music volume to 0.47, compared to three
			// decimals.
			for (int i = 0; i < 3; i++) { p.Host.Key("LeftArrow"); p.Frames(6); }
			Assert.Equal(0.47f, Slb.SndDrv.bgm_vol, 3);
			p.Host.Back();
			p.Until("新游戏");
			storage = p.Storage;
		}
		// bgm_vol is static, so it is reset to 1 here. The second start can then only get 0.47
		// back from storage, where byte 2 of sys_save holds it as 47.
		Slb.SndDrv.bgm_vol = 1f;
		using var q = new Play(storage);
		q.Until("新游戏");
		Assert.Equal(47, ((sbyte[])q.Get("sd.sys_save"))[2]);
		Assert.Equal(0.47f, Slb.SndDrv.bgm_vol, 3);
	}

	[Fact]
	public void AGamepadButtonAssignedToDecideIsSaved()
	{
		using var p = new Play();
		p.ToTitle();
		p.Tap(559, 547);
		p.Tap(559, 547);
		p.Until("方向键显示");
		p.Host.Key("I");
		p.Host.Frame();
		p.Host.Key("M");
		p.Until("平板电脑设置");
		p.Frames(10);
		p.Host.Key("DownArrow");
		p.Frames(10);
		p.Host.Key("L");
		p.Host.Frame();
		p.Host.Key("V");
		p.Frames(10);
		sbyte[] sys = (sbyte[])p.Get("sd.sys_save");
		// After the key presses, bytes 102 and 103 of sys_save must read 11 and 9.
		Assert.Equal(11, sys[102]);
		Assert.Equal(9, sys[103]);
	}
}
