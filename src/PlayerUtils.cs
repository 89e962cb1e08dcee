using System.Linq;

public static class PlayerUtils
{
    /// <summary>
    /// This client's own player, or null.
    /// </summary>
    public static Player LocalPlayer => PlayersRegistry.Players.FirstOrDefault(p => p.IsLocalPlayer);
}
