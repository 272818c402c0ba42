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
}
