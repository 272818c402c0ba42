// Named indexes into the script variables scr_hensu.
public enum SCR_WORK { HENSU_1 = 1, HENSU_3 = 3, HENSU_10 = 10, HENSU_299 = 299, HENSU_300 = 300 }
