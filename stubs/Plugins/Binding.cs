// Stand-in for the phone's native plugin bridge (Binding): storage paths, model name, version,
// web/contact/news views, the crack check and the point-billing SDK. No device, no network.
// The storage folder is a setting: env GAME_STORAGE (default ./storage under the working directory).
// The crack check always reports a failed check; the billing SDK answers unpaid (no points,
// its dialog closes at once).
using System;
using System.Collections.Generic;
using System.IO;

public static class Binding
{
	public static List<string> calls = new List<string>();	// what the game asked of the plugin, in order

	static string storage ()
	{
		string dir = Environment.GetEnvironmentVariable("GAME_STORAGE");
		if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "storage");
		Directory.CreateDirectory(dir);
		return Path.GetFullPath(dir) + Path.DirectorySeparatorChar;
	}
	public static string mem_path { get { return storage(); } }
	public static string sdcard_path { get { string d = storage() + "sdcard" + Path.DirectorySeparatorChar; Directory.CreateDirectory(d); return d; } }
	public static bool sdcard_read_chk () { return false; }	// no external card on this device
	public static void exe_plugin_init () { calls.Add("exe_plugin_init"); }
	public static void exe_plugin_end () { calls.Add("exe_plugin_end"); }
	public static string ver_str_get () { return "1.0.0"; }
	public static string model_name_get () { return Environment.GetEnvironmentVariable("GAME_MODEL") ?? "STAND-IN"; }
	public static int crack_chk () { calls.Add("crack_chk"); return 1; }	// always a failed check
	public static int xplay_chk () { return 0; }
	public static int xplay_key_chk () { return 0; }
	public static int jump_web_page2 (string url, string err_url) { calls.Add("jump_web_page2 " + url); return 0; }
	public static void otoiawase_req (string app_id) { calls.Add("otoiawase_req " + app_id); }
	public static void news_req (int x, int y) { calls.Add("news_req " + x + " " + y); }
	public static void news_release () { calls.Add("news_release"); }
	public static void priritec_plugin_init () { calls.Add("priritec_plugin_init"); }
	public static void priritec_plugin_reset () { }
	public static void priritec_plugin_end () { }
	public static void priritec_point_buy () { calls.Add("priritec_point_buy"); }
	public static void priritec_point_chk () { calls.Add("priritec_point_chk"); }
	public static int priritec_point_dialog () { return -1; }	// the dialog is closed at once
	public static int user_priritec_point_add_get () { return 0; }	// unpaid: no points
}
