// Utility functions of the game; GameSystem.29.cs names the class through an alias only.
public class UtilFunc { }
