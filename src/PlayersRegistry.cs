/*
 * All Player objects alive in this process, in order of Awake; Players exposes the live list
 * without write access.
 */
using System.Collections.Generic;

public static class PlayersRegistry
{
    private static readonly List<Player> _players = new List<Player>();

    public static IReadOnlyList<Player> Players => _players;
    public static int Count => _players.Count;

    public static void Register(Player player) => _players.Add(player);

    public static void Unregister(Player player) => _players.Remove(player);
}
