// Sprite utilities of the game; gameSystem.46.cs names ASprInfo through an alias only.
public class SpriteUtil { public class ASprInfo { } }
