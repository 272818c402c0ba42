// The game's sound driver (namespace Slb): keeps what plays and at which volume, over the engine.
using UnityEngine;

namespace Slb
{
	public static class AudioTable
	{
		public const int CH_BGM = 0;	// the channel of the background music
	}
	public static class SndDrv
	{
		public static AudioClip voice_data;	// a voice clip loaded from a data pack
		public static int bgm_no = -1;		// the music playing, -1 none
		public static int[] se_no = new int[8];	// the effect playing on each channel, -1 none
		public static int voice_no = -1;	// the voice playing, -1 none
		public static string voice_name;	// the voice asked for by name
		public static float bgm_vol = 1f, se_vol = 1f, voice_vol = 1f;
		public static int se_cnt;		// effects played so far

		public static void se_req (int no, int ch) { se_no[ch & 7] = no; se_cnt++; }
		public static void se_stop (int ch) { if (ch == AudioTable.CH_BGM) bgm_no = -1; else se_no[ch & 7] = -1; }
		public static void bgm_req (int no) { bgm_no = no; }
		public static void bgm_stop () { bgm_no = -1; }
		public static void voice_req (int no) { voice_no = no == -1 && voice_data == null ? -1 : no; }
		public static void voice_stop () { voice_no = -1; }
		public static void voi_trans_name (string name) { voice_name = name; }
		public static void voice_play_chk () { }
		public static void snd_drv_ctrl () { }
		public static void vol_set (float bgm, float se, float voice)	// 0..1, -1 leaves one as it is
		{
			if (bgm >= 0) bgm_vol = bgm;
			if (se >= 0) se_vol = se;
			if (voice >= 0) voice_vol = voice;
		}
	}
}
