/// <summary>
/// Interface sounds played through AudioManager.PlayUISound.
/// </summary>
public enum UISound
{
    Cancel,
    Countdown,
    HeadScroll,
    HoverOver,
    Join,
    Return,
    RewardStart,
    RewardSwipe,
    StandardClick
}
