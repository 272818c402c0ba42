// The game's global work area and drawing definitions (namespace Glb), as their callers use them.
namespace Glb
{
	public static class Def
	{
		public const int SPR_BLEND_NORMAL = 0;	// sprite drawn as is
		public const int SPR_BLEND_ADD = 1;	// sprite added to what is under it
	}
	public static class Wk
	{
		public static gameSystem game_system;		// the running gameSystem
		public static UnityEngine.Camera main_camera;	// the main camera
		public static int mv_req_flg;			// 1 while a movie is requested
	}
}
