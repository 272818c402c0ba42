// Utility functions of the game; gameSystem_battle_damage_draw.cs names the class through an alias only.
public class UtilFunc { }
