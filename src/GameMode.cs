/// <summary>
/// UIManager keeps one flag per mode, indexed by its value, so the values run 0..n-1.
/// </summary>
public enum GameMode { Default, Play, Tactic, UnitSelect, Pause, Win, Lose }
