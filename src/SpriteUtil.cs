// Sprite utilities of the game; gameSystem_map_scroll_draw.cs names ASprInfo through an alias only.
public class SpriteUtil { public class ASprInfo { } }
