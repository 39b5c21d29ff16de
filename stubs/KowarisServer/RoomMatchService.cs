// 壊リスex のサーバーの代役（スタンドイン）の一部: ルームマッチ（NETWORK.md §5, §6）。
// 受信: "Create 名前"（部屋を作ってオーナーになる）、"Enter ルームID 名前"（無い・対戦中・満員なら "NoRoom"）、
// "Ready True|False"、"Handicap レベル"、"Kick メンバーID"（オーナー）、ルールとチームの JSON（オーナー）。
// 変わるたびに各メンバーへ部屋の状態の JSON {RoomId, Id（受け取る人のID）, Rule, Line, Mode, ExSkill, IsTeamMatch, Members} を送る。
// オーナーが抜けたら解散（全員の接続を閉じる）。2 人以上の全員が準備OKになったらその状態を最後に対戦に移り、
// 以後は一行ずつそのまま他のメンバーに中継し、接続が切れたメンバーについては残りに "Remove ID" を送る。
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace KowarisServer
{
    public sealed class RoomMatchService : LineService
    {
        private sealed class Member
        {
            public string Id;
            public string Name;
            public int Team;
            public bool IsMatchOk;
            public bool IsRoomOwner;
            public int HandicapLevel;
            [JsonIgnore] public TcpClient Client;
            [JsonIgnore] public StreamWriter Writer;
            [JsonIgnore] public Room Room;
        }

        private sealed class Room
        {
            public string RoomId;
            public int Rule;
            public int Line = 50;
            public int Mode;
            public bool ExSkill = true;
            public bool IsTeamMatch;
            public List<Member> Members = new List<Member>();
            [JsonIgnore] public bool IsPlaying;
        }

        private const int MaxMembers = 5;
        private readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();
        private readonly List<TcpClient> Clients = new List<TcpClient>();
        private readonly Random Random = new Random();
        private int LastMemberId;
        public override void Stop()
        {
            base.Stop();
            lock (Rooms)
            {
                Clients.ForEach(client => client.Close());
            }
        }

        protected override void Serve(TcpClient client)
        {
            var member = new Member { Client = client, Writer = NewWriter(client) };
            lock (Rooms)
            {
                Clients.Add(member.Client);
            }
            ReadLines(client, Rooms, line => Receive(member, line));
            lock (Rooms)
            {
                Clients.Remove(member.Client);
                Leave(member);
            }
            member.Client.Close();
        }

        private void Receive(Member member, string line)
        {
            var room = member.Room;
            if (room != null && room.IsPlaying)
            {
                room.Members.ForEach(other =>
                {
                    if (other != member) Send(other.Writer, line);
                });
                return;
            }

            string[] words = line.Split(new[] { ' ' }, 3);
            switch (words[0])
            {
                case "Create":
                    room = new Room();
                    do room.RoomId = Random.Next(100000, 1000000).ToString();
                    while (Rooms.ContainsKey(room.RoomId));
                    Rooms.Add(room.RoomId, room);
                    Join(member, room, line.Substring("Create ".Length), true);
                    break;
                case "Enter":
                    if (!Rooms.TryGetValue(words[1], out room) || room.IsPlaying || room.Members.Count == MaxMembers)
                    {
                        Send(member.Writer, "NoRoom");
                        return;
                    }
                    Join(member, room, words[2], false);
                    break;
                case "Ready":
                    member.IsMatchOk = bool.Parse(words[1]);
                    break;
                case "Handicap":
                    member.HandicapLevel = int.Parse(words[1]);
                    break;
                case "Kick":
                    var kicked = room.Members.Find(other => other.Id == words[1]);
                    if (!member.IsRoomOwner || kicked == null) return;
                    room.Members.Remove(kicked);
                    kicked.Client.Close();
                    break;
                default:
                    if (!member.IsRoomOwner) return;
                    var rule = JsonConvert.DeserializeObject<Room>(line);
                    room.Rule = rule.Rule;
                    room.Line = rule.Line;
                    room.Mode = rule.Mode;
                    room.ExSkill = rule.ExSkill;
                    room.IsTeamMatch = rule.IsTeamMatch;
                    rule.Members.ForEach(ruleMember =>
                    {
                        var target = room.Members.Find(other => other.Id == ruleMember.Id);
                        if (target != null) target.Team = ruleMember.Team;
                    });
                    break;
            }
            SendRoom(room);
        }

        private void Join(Member member, Room room, string name, bool isOwner)
        {
            member.Id = (++LastMemberId).ToString();
            member.Name = name;
            member.IsRoomOwner = isOwner;
            member.Room = room;
            room.Members.Add(member);
        }

        private void Leave(Member member)
        {
            var room = member.Room;
            if (room == null || !room.Members.Remove(member)) return;

            if (room.IsPlaying)
            {
                room.Members.ForEach(other => Send(other.Writer, "Remove " + member.Id));
                if (room.Members.Count == 0) Rooms.Remove(room.RoomId);
            }
            else if (member.IsRoomOwner)
            {
                Rooms.Remove(room.RoomId);
                room.Members.ForEach(other => other.Client.Close());
                room.Members.Clear();
            }
            else
            {
                SendRoom(room);
            }
        }

        /// <summary>
        /// 各メンバーに部屋の状態を送り、2 人以上の全員が準備OKなら対戦に移る
        /// </summary>
        private static void SendRoom(Room room)
        {
            room.Members.ForEach(member => Send(member.Writer, JsonConvert.SerializeObject(new
            {
                room.RoomId, member.Id, room.Rule, room.Line, room.Mode, room.ExSkill, room.IsTeamMatch, room.Members
            })));
            room.IsPlaying = 1 < room.Members.Count && room.Members.TrueForAll(member => member.IsMatchOk);
        }
    }
}
