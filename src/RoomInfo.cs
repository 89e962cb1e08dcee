/*
 * A room as the player picked it: its name, its flags and its modes. ModeFilter joins mode names
 * with "|", for example "Deathmatch|Duel", and HasRanked is true if any mode is ranked.
 */
using System.Collections.Generic;
using System.Linq;
using Runtime.Configs;

[System.Serializable]
public class RoomInfo
{
    public string Name { get; set; }
    public bool IsPublic { get; set; }
    public bool IsQuick { get; set; }
    public List<GameModeInfo> ModesInfo { get; set; } = new List<GameModeInfo>();

    public string ModeFilter() => string.Join("|", ModesInfo.Select(m => m.Name));

    public bool HasRanked() => ModesInfo.Any(m => m.Ranked);
}
