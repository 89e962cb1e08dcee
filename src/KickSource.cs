/// <summary>
/// Why a player was kicked; NetworkPlayer.Kick logs the value.
/// </summary>
public enum KickSource
{
    Cheating,
    LoadingTimeout
}
