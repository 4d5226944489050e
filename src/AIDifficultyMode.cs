/// <summary>
/// Selects which states and transitions AIFighterCenterControlSystem builds.
/// </summary>
public enum AIDifficultyMode
{
    Easy,
    Medium,
    Hard
}
