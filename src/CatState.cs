/// <summary>
/// Idle comes first, so a new cat ignores collisions until the first tap releases it.
/// </summary>
public enum CatState
{
    Idle,
    Start,
    Jump1,
    Jump2,
    JumpDown,
}
