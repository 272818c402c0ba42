// Requests to the point-billing plugin, set in kakin_req_flg (kakin_jump_flg + 5) and read by game_exec.
public enum kakin_req { GAMESAIKADO_OFFERWALL = 6, GAMESAIKADO_CHECK = 7 }
