/*
 * A game mode's name and whether it counts as ranked.
 */
namespace Runtime.Configs
{
    [System.Serializable]
    public class GameModeInfo
    {
        public string Name { get; set; }
        public bool Ranked { get; set; }
    }
}
