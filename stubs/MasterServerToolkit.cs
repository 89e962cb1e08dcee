// Stand-in for the Master Server Toolkit. Not MST: the master server is this process's memory (the
// rooms registered here are the ones it lists), and the room server's arguments come from the command
// line: -mstRoomName NAME, -mstRoomIsPrivate, -mstRoomReloadsLimit N, -mstRoomPersistent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MasterServerToolkit.MasterServer
{
    public class MstProperties
    {
        private readonly Dictionary<string, string> _values = new();

        public void Add(string key) => Add(key, "");
        public void Add(string key, object value) => _values.TryAdd(key, Convert.ToString(value));
        public void Set(string key, object value) => _values[key] = Convert.ToString(value);
        public bool Has(string key) => _values.ContainsKey(key);
        public string AsString(string key) => _values.GetValueOrDefault(key);
        public bool AsBool(string key, bool defValue = false) => _values.TryGetValue(key, out string v) && bool.TryParse(v, out bool b) ? b : defValue;
        public IReadOnlyDictionary<string, string> ToDictionary() => _values;
    }

    public class MstArgs
    {
        private readonly string[] _args;
        public MstArgs(string[] args) => _args = args;
        private string Value(string key) => _args.SkipWhile(a => a != key).Skip(1).FirstOrDefault();

        public string RoomName => Value("-mstRoomName") ?? "Room";
        public bool RoomIsPrivate => _args.Contains("-mstRoomIsPrivate");
        public int RoomReloadsLimit => int.TryParse(Value("-mstRoomReloadsLimit"), out int n) ? n : -1;
        public bool RoomPersistent => _args.Contains("-mstRoomPersistent");
    }

    public class GameInfoPacket { public MstProperties Properties { get; } = new(); }

    public class RoomOptions
    {
        public string Name { get; set; }
        public bool IsPublic { get; set; } = true;
        public MstProperties CustomOptions { get; } = new();
    }

    public class RoomController
    {
        public RoomOptions Options { get; private set; }
        public void SaveOptions(RoomOptions options) => Options = options;

        internal GameInfoPacket ToPacket()
        {
            GameInfoPacket game = new GameInfoPacket();
            foreach (var p in Options.CustomOptions.ToDictionary()) game.Properties.Set(p.Key, p.Value);
            game.Properties.Set("mst.roomName", Options.Name);
            game.Properties.Set("mst.roomIsPublic", Options.IsPublic);
            return game;
        }
    }

    public class RoomsClient
    {
        internal readonly List<RoomController> rooms = new();
        public RoomController Current => rooms.LastOrDefault();

        /// <summary>
        /// Here registration succeeds at once and calls back before it returns, always without an
        /// error; in MST it is a request to the master server, answered later and possibly with an
        /// error.
        /// </summary>
        public void RegisterRoom(RoomOptions options, Action<RoomController, string> callback)
        {
            rooms.Add(new RoomController());
            Current.SaveOptions(options);
            callback(Current, null);
        }
    }

    public class MatchmakerClient
    {
        // A room is listed when it holds the filter's value for every key that both have.
        public void FindGames(MstProperties filters, Action<List<GameInfoPacket>> callback) =>
            callback(Mst.Server.Rooms.rooms.Select(r => r.ToPacket())
                .Where(g => filters.ToDictionary().All(f => !g.Properties.Has(f.Key) || g.Properties.AsString(f.Key) == f.Value)).ToList());
    }

    public class MstServer { public RoomsClient Rooms { get; } = new(); }
    public class MstClient { public MatchmakerClient Matchmaker { get; } = new(); }

    public static class Mst
    {
        public static MstArgs Args { get; set; } = new MstArgs(Environment.GetCommandLineArgs());
        public static MstServer Server { get; private set; } = new();
        public static MstClient Client { get; } = new();
        public static void Reset() => Server = new MstServer();
    }
}
