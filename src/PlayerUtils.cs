/*
 * The first registered player whose network part is the local player, or null.
 */
using System.Linq;

public static class PlayerUtils
{
    public static Player LocalPlayer => PlayersRegistry.Players.FirstOrDefault(p => p.IsLocalPlayer);
}
