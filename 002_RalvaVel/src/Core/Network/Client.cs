/*
 * Syncs player state over an XNA network session: each frame it sends the local player's state to
 * every remote gamer and applies received packets to the BasePlayer stored in each gamer's Tag.
 * Update is called once per frame for a local gamer. It advances the local player and all remote
 * players, then WriteInfo builds packets for each remote gamer. ReadGameStateFromSession drains
 * the incoming queue, and ReadInfo dispatches each Protocol-tagged block to a reader until it
 * reaches End. Each Write method and its matching Read method must keep the same field order, byte
 * for byte. The shared PacketReader and PacketWriter, the two frame countdowns and their send
 * flags are the state that carries across calls.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using RalvaVel.GameObjects.Players;
using RalvaVel.GameObjects.Bullets;
using RalvaVel.Core.Graphics;
using RalvaVel.Globals;

namespace RalvaVel.Core.Network
{
    public class Client
    {
        #region Properties
        protected NetworkSession Session { get { return m_Session; } set { m_Session = value; } }
        protected PacketReader PacketReader { get { return m_PacketReader; } set { m_PacketReader = value; } }
        protected PacketWriter PacketWriter { get { return m_PacketWriter; } set { m_PacketWriter = value; } }
        #endregion

        #region Fields
        private NetworkSession m_Session;
        /// <summary>
        /// One reader and one writer are reused for every call. WriteInfo appends the regular state
        /// blocks to PacketWriter, while shot and death packets each get their own writer.
        /// </summary>
        private PacketReader m_PacketReader = new PacketReader();
        private PacketWriter m_PacketWriter = new PacketWriter();

        /// <summary>
        /// Holds the protocol tag of the block being parsed. ChangeProtocol sets it from the next
        /// byte, and ReadInfo loops until it is End.
        /// </summary>
        private Protocol ReadProtocol;

        /// <summary>
        /// Counts the frames left until the next player-state and team send, and is reset to 10
        /// once it reaches zero or below. It starts at 0, so the first Update sends at once.
        /// </summary>
        private int FrameToSendPlayerInfo;
        /// <summary>
        /// The same countdown for class info and the host's server and stats data, reset to 100.
        /// </summary>
        private int FrameToSendOtherInfo;
        /// <summary>
        /// True only during the Update call in which its countdown ran out. Update clears both
        /// flags after every remote gamer has been written to.
        /// </summary>
        private bool SendPlayerInfo = true;
        private bool SendOtherInfo = true;
        #endregion

        #region Initialization Method
        //constructor for the client
        public Client(NetworkSession session)
        {
            Session = session;
        }
        #endregion

        #region Network Methods

        #region Sending and Receiving correct Methods for Recieving Methods check NetworkHelper.cs for deeper study about how to pack and read
        /// <summary>
        /// Countdown trace: on call 1 the counter is 0, so info is sent, the counter is set to 10
        /// and it ends the call at 9. Calls 2 to 10 count down without sending, and call 10 ends at
        /// 0, so call 11 sends again. Player info therefore goes out every 10 calls and other info
        /// every 100.
        /// </summary>
        public void Update(LocalNetworkGamer gamer)
        {
            if (FrameToSendPlayerInfo <= 0)
            {
                SendPlayerInfo = true;
                FrameToSendPlayerInfo = 10;
            }

            if (FrameToSendOtherInfo <= 0)
            {
                SendOtherInfo = true;
                FrameToSendOtherInfo = 100;
            }

            BasePlayer player = gamer.Tag as BasePlayer;
            // The local player and each remote player are updated every frame, even in frames that
            // bring no new packet.
            player.Update(g.GameTime);

            // Packets are written once per remote gamer. With three remote gamers, the same state
            // goes out three times, each copy addressed to one gamer.
            foreach (NetworkGamer remotegamer in this.Session.RemoteGamers)
            {
                BasePlayer remoteplayer = remotegamer.Tag as BasePlayer;
                remoteplayer.Update(g.GameTime);

                // If the local gamer has left, the method returns at once and skips the resets
                // below, so KilledBy and the send flags keep their values.
                if (gamer.HasLeftSession)
                {
                    return;
                }
                else
                    WriteInfo(gamer, player, remotegamer);
            }
            // KilledBy and DiedBy are cleared only after every remote gamer has been written to,
            // so each death is reported once to each remote gamer.
            player.KilledBy = 0;
            player.DiedBy = BulletType.None;

            FrameToSendPlayerInfo--;
            SendPlayerInfo = false;

            FrameToSendOtherInfo--;
            SendOtherInfo = false;

        }

        //GENERAL FLOW CONTROL

        public void ReadGameStateFromSession(LocalNetworkGamer gamer)
        {
            // Drains every packet queued for this local gamer in this frame.
            while (gamer.IsDataAvailable)
            {
                NetworkGamer sender;
                gamer.ReceiveData(this.PacketReader, out sender);

                // The host's score and stats packets come back to it too, a frame old: its own are
                // newer.
                if (sender.IsLocal)
                    continue;

                // One packet can hold several Protocol-to-End blocks. Each pass through ReadInfo
                // consumes one block, until the reader's position reaches its length.
                while (PacketReader.Position < PacketReader.Length)
                {
                    // The sender is looked up again by Id. If it is no longer in the session, the
                    // break drops the rest of this packet.
                    NetworkGamer remotegamer = this.Session.FindGamerById(sender.Id);

                    if (remotegamer != null)
                    {
                        BasePlayer player = remotegamer.Tag as BasePlayer;

                        ReadInfo(remotegamer, player);
                    }
                    else
                        break;

                }
            }

        }
        #endregion

        #region Write Packet Method
        /// <summary>
        /// Builds the packets for one remote gamer. The regular packet holds Timestamp, then
        /// Clientinfo, Classinfo and Teaminfo as they are due, then End. It is sent InOrder, which
        /// does not resend a lost packet; the next regular send replaces it. Shots and deaths go as
        /// separate ReliableInOrder packets so they are not lost.
        /// </summary>
        private void WriteInfo(LocalNetworkGamer gamer, BasePlayer player, NetworkGamer remotegamer)
        {
            if (SendPlayerInfo || SendOtherInfo)
            {
                PacketWriter.Write((byte)Protocol.Timestamp);
                PacketWriter.Write(NetworkHelper.PackFloatToHalfSingle(player.PacketTimeStamp));
                PacketWriter.Write(gamer.Id);
                // Without a current class there is no body to read a position from, so client and
                // class info are skipped, but team info still goes out.
                if (player.CurrentClass != null)
                {
                    if (SendPlayerInfo)
                        WriteClientInfo(gamer, player);
                    if (SendOtherInfo)
                        WriteClassInfo(gamer, player);
                }

                if (SendPlayerInfo)
                    WriteTeamInfo(gamer, player);

                PacketWriter.Write((byte)Protocol.End);
                gamer.SendData(PacketWriter, SendDataOptions.InOrder, remotegamer);

                // On the host, whenever other info is due, the server's time data and the stats
                // data are also written for that remote gamer.
                if(gamer.IsHost && SendOtherInfo)
                { g.GameManager.Server.WriteServerInfo(gamer, player); g.GameManager.Server.WriteStatsInfo(gamer); } //to send the current time left
            }

            // createdShot and KilledBy are checked on every call, whatever the countdowns say, so
            // shots and deaths are never held back by up to 10 frames.
            if (player.createdShot)
            {
                WriteShootInfo(gamer, player, remotegamer);
            }

            if (player.KilledBy != 0)
            {
                WriteDeathInfo(gamer, player, remotegamer);
            }
        }

        /// <summary>
        /// The field order must match ReadClientInfo exactly: position, sprite effect, velocity,
        /// arm rotation, move vector, arm vector, health, respawn, animation state, then the flag
        /// byte. Vectors are sent as packed uint values and the rotation as one byte.
        /// </summary>
        private void WriteClientInfo(LocalNetworkGamer gamer, BasePlayer player)
        {

            byte protocol = (byte)Protocol.Clientinfo;

            uint CorePosition = NetworkHelper.PackVector2(player.CurrentClass.theBody.Position);
            byte CoreEffect = (byte)player.SpriteEffect;
            uint CoreLinearVelocity = NetworkHelper.PackVector2(player.CurrentClass.theBody.LinearVelocity);
            byte ArmRotation = NetworkHelper.PackRotation(player.ArmRotation);
            uint MoveVector = NetworkHelper.PackVector2(player.MoveVector);
            uint ArmVector = NetworkHelper.PackVector2(player.ArmVector);
            byte Health = (byte)player.Health;
            bool Respawn = player.theRespawn;
            byte AnimationState = (byte)player.CurrentClass.ClassAnimtation.State;

            // Five one-bit flags are packed into an int and written as a single byte.
            // ReadClientInfo takes them out in reverse order, voice flag first and heal flag last.
            int Bitfield = 0;
            NetworkHelper.AddToBitfield(ref Bitfield, sizeof(bool), player.HealTag ? 1 : 0);
            NetworkHelper.AddToBitfield(ref Bitfield, sizeof(bool), player.InvurnableTag ? 1 : 0);
            NetworkHelper.AddToBitfield(ref Bitfield, sizeof(bool), player.HoneyTag ? 1 : 0);
            NetworkHelper.AddToBitfield(ref Bitfield, sizeof(bool), player.BeeTag ? 1 : 0);
            NetworkHelper.AddToBitfield(ref Bitfield, sizeof(bool), g.settings.VoiceEnabled ? 1 : 0);

            PacketWriter.Write(protocol);
            PacketWriter.Write(CorePosition);
            PacketWriter.Write(CoreEffect);
            PacketWriter.Write(CoreLinearVelocity);
            PacketWriter.Write(ArmRotation);
            PacketWriter.Write(MoveVector);
            PacketWriter.Write(ArmVector);
            PacketWriter.Write(Health);
            PacketWriter.Write(Respawn);
            PacketWriter.Write(AnimationState);
            PacketWriter.Write((byte)Bitfield);
        }

        /// <summary>
        /// A fresh writer keeps the shot apart from the shared regular packet so that it can go
        /// reliably. It carries the body position, the aim direction and the secondary-shot flag
        /// that ReadShootInfo reads.
        /// </summary>
        private void WriteShootInfo(LocalNetworkGamer gamer, BasePlayer player, NetworkGamer remotegamer)
        {
            PacketWriter shootwriter = new PacketWriter();
            shootwriter.Write((byte)Protocol.Shootinfo);

            uint position = NetworkHelper.PackVector2(player.CurrentClass.theBody.Position); //posiition vector
            uint direction = NetworkHelper.PackVector2(player.Direction);    //direction vector

            shootwriter.Write(position);
            shootwriter.Write(direction);
            shootwriter.Write(player.secondaryShot);
            shootwriter.Write((byte)Protocol.End);
            gamer.SendData(shootwriter, SendDataOptions.ReliableInOrder, remotegamer);
        }

        /// <summary>
        /// Carries KilledBy and DiedBy for ReadDeathInfo, which reads them back as a killer gamer
        /// Id byte and a BulletType byte.
        /// </summary>
        private void WriteDeathInfo(LocalNetworkGamer gamer, BasePlayer player, NetworkGamer remotegamer)
        {
            PacketWriter deathwriter = new PacketWriter();
            deathwriter.Write((byte)Protocol.Deathinfo);

            deathwriter.Write(player.KilledBy);
            deathwriter.Write((byte)player.DiedBy);
            deathwriter.Write((byte)Protocol.End);
            gamer.SendData(deathwriter, SendDataOptions.ReliableInOrder, remotegamer);
        }

        private void WriteTeamInfo(LocalNetworkGamer gamer, BasePlayer player)
        {
            PacketWriter.Write((byte)Protocol.Teaminfo);
            PacketWriter.Write((byte)player.Team);
        }

        private void WriteClassInfo(LocalNetworkGamer gamer, BasePlayer player)
        {
            PacketWriter.Write((byte)Protocol.Classinfo);
            PacketWriter.Write((byte)(player.CurrentClass.ClassType + 1));  // ChangeCurrentClass takes 1 to 3
            PacketWriter.Write((byte)player.CurrentClass.Head);
        }
        #endregion

        #region Read Packet Method
        /// <summary>
        /// Parses one block: it reads a protocol byte, calls the matching reader, reads the next
        /// tag, and stops at End.
        /// </summary>
        private void ReadInfo(NetworkGamer gamer, BasePlayer player)
        {
            ChangeProtocol();

            while (this.ReadProtocol != Protocol.End)
            {
                switch (this.ReadProtocol)
                {
                    case Protocol.Timestamp:
                        ReadTimeStamp(player);
                        ChangeProtocol();
                        break;
                    case Protocol.Clientinfo:
                        ReadClientInfo(player);
                        ChangeProtocol();
                        break;
                    case Protocol.Deathinfo:
                        ReadDeathInfo(gamer, player);
                        ChangeProtocol();
                        break;
                    case Protocol.Shootinfo:
                        ReadShootInfo(player);
                        ChangeProtocol();
                        break;
                    case Protocol.Teaminfo:
                        ReadTeamInfo(player);
                        ChangeProtocol();
                        break;
                    case Protocol.Classinfo:
                        ReadClassInfo(player);
                        ChangeProtocol();
                        break;
                    case Protocol.Serverinfo:
                        ReadServerInfo(player);
                        ChangeProtocol();
                        break;
                    case Protocol.Statsinfo:
                        ReadStatsInfo();
                        ChangeProtocol();
                        break;
                    case Protocol.Otherinfo:
                        ReadOtherInfo(player);
                        ChangeProtocol();
                        break;
                    // An unknown tag means the rest of the packet cannot be parsed, so parsing
                    // ends and the reader is replaced by an empty one. Its Position and Length are
                    // then both zero, which ends the loop in ReadGameStateFromSession and discards
                    // the remaining bytes.
                    default:
                        this.ReadProtocol = Protocol.End;
                        PacketReader = null;
                        PacketReader = new PacketReader();
                        break;
                }
            }
        }

        private void ChangeProtocol()
        {
            this.ReadProtocol = (Protocol)PacketReader.ReadByte();
        }

        /// <summary>
        /// The byte after the half-precision timestamp is read and dropped, because the sender is
        /// already known from ReceiveData. ChangeDirection runs once for every timestamp block
        /// received.
        /// </summary>
        private void ReadTimeStamp(BasePlayer player)
        {
            float TimeStamp = NetworkHelper.ReadHalfSingle(PacketReader.ReadUInt16());
            PacketReader.ReadByte();
            player.PacketTimeStamp = TimeStamp;

            player.ChangeDirection();
        }

        /// <summary>
        /// All values are decoded first, in the order WriteClientInfo writes them, and only then
        /// applied to the remote player's body and state.
        /// </summary>
        private void ReadClientInfo(BasePlayer player)
        {
            Vector2 CorePosition = NetworkHelper.ReadPackedVector2(PacketReader.ReadUInt32());
            SpriteEffects CoreEffects = (SpriteEffects)PacketReader.ReadByte();
            Vector2 CoreLinearVelocity = NetworkHelper.ReadPackedVector2(PacketReader.ReadUInt32());
            float ArmRotation = NetworkHelper.ReadPackedRotation(PacketReader.ReadByte());
            Vector2 MoveVector = NetworkHelper.ReadPackedVector2(PacketReader.ReadUInt32());
            Vector2 ArmVector = NetworkHelper.ReadPackedVector2(PacketReader.ReadUInt32());
            int Health = PacketReader.ReadByte();
            bool Respawn = PacketReader.ReadBoolean();
            AnimationState state = (AnimationState)PacketReader.ReadByte();
            int Bitfield = PacketReader.ReadByte();


            player.CurrentClass.theBody.Position = CorePosition;
            player.SpriteEffect = CoreEffects;
            player.CurrentClass.theBody.LinearVelocity = CoreLinearVelocity;
            player.ArmRotation = ArmRotation;
            player.MoveVector = MoveVector;
            player.ArmVector = ArmVector;
            player.Health = Health;
            player.theRespawn = Respawn;
            player.ChangeAnimation(state);

            // The flags come off in reverse of the order WriteClientInfo adds them, so adding a
            // flag means changing both methods.
            player.VoiceEnable = (NetworkHelper.ReadFromBitfield(ref Bitfield, sizeof(byte)) == 1) ? true : false;

            player.BeeTag = (NetworkHelper.ReadFromBitfield(ref Bitfield, sizeof(byte)) == 1) ? true : false;

            player.HoneyTag = (NetworkHelper.ReadFromBitfield(ref Bitfield, sizeof(byte)) == 1) ? true : false;

            player.InvurnableTag = (NetworkHelper.ReadFromBitfield(ref Bitfield, sizeof(byte)) == 1) ? true : false;

            player.HealTag = (NetworkHelper.ReadFromBitfield(ref Bitfield, sizeof(byte)) == 1) ? true : false;

        }

        /// <summary>
        /// Runs when a remote player dies. If the killer Id is unknown, only respawn is set: no
        /// feedback entry is added and no stats change.
        /// </summary>
        private void ReadDeathInfo(NetworkGamer gamer, BasePlayer player)
        {
            byte killerId = PacketReader.ReadByte();
            BulletType bulletType = (BulletType)PacketReader.ReadByte();

            NetworkGamer killerGamer = this.Session.FindGamerById(killerId);

            if (killerGamer == null)
            {
                player.theRespawn = true;
                return;
            }

            g.GameManager.FeedBackList.Add(new DeathFeedback(gamer, killerGamer, bulletType));

            player.theRespawn = true;
            
            // The kill is logged only when the killer's gamertag matches the local player's.
            if (killerGamer.Gamertag == g.GameManager.Player.GamerTag)
            {
                g.StatsLogger.time_Kill(gamer.Gamertag, " --- ");
            }

            // Only the host changes Kills, Deaths and the team score. The victim's death is
            // counted even when the killer has no BasePlayer tag, though then no kill or score is
            // added.
            if (Session.IsHost)
            {
                BasePlayer killer = killerGamer.Tag as BasePlayer;
                
                player.Deaths++;

                if (killer != null)
                {
                    killer.Kills++;

                    g.GameManager.AddScore(killer.Team);
                }
            }

        }

        /// <summary>
        /// A feedback line appears only when the team really changes and the old team was not None,
        /// so a player's first team assignment is silent.
        /// </summary>
        private void ReadTeamInfo(BasePlayer player)
        {
            int team = PacketReader.ReadByte();
            if (team != (int)player.Team && player.Team != GameManager.Team.None)
                g.GameManager.FeedBackList.Add(new SessionFeedback(player.GamerTag, "Swapped team", Color.LightYellow));
            player.Team = (GameManager.Team)team;
        }

        /// <summary>
        /// The class byte already arrives shifted by one from WriteClassInfo and is passed on
        /// unchanged.
        /// </summary>
        private void ReadClassInfo(BasePlayer player)
        {

            int classType = PacketReader.ReadByte();
            int head = PacketReader.ReadByte();
            player.ChangeCurrentClass(classType, head);
        }

        private void ReadShootInfo(BasePlayer player)
        {
            Vector2 position = NetworkHelper.ReadPackedVector2(PacketReader.ReadUInt32());
            Vector2 direction = NetworkHelper.ReadPackedVector2(PacketReader.ReadUInt32());
            bool secondaryshot = PacketReader.ReadBoolean();

            player.Shoot(position, direction, secondaryshot);

        }

        /// <summary>
        /// Applies the timer and both team scores to the global game manager. The byte after the
        /// timer is read and dropped.
        /// </summary>
        private void ReadServerInfo(BasePlayer player)
        {
            g.GameManager.GameTimer = NetworkHelper.ReadHalfSingle(PacketReader.ReadUInt16());
            PacketReader.ReadByte();    // ReadSingle is using 4 bytes. I want to save 1 byte.
            g.GameManager.RedScore = PacketReader.ReadUInt16();
            g.GameManager.BlueScore = PacketReader.ReadUInt16();
        }

        /// <summary>
        /// Stats for any gamer, found by the Id in the block. An Id not in the session, or a gamer
        /// without a BasePlayer tag, is still read in full and then ignored, so the reader stays
        /// aligned.
        /// </summary>
        private void ReadStatsInfo()
        {
            byte gamerId = PacketReader.ReadByte();
            int kills = PacketReader.ReadUInt16();
            int deaths = PacketReader.ReadUInt16();

            NetworkGamer gamer = Session.FindGamerById(gamerId);

            if (gamer != null)
            {
                BasePlayer player = gamer.Tag as BasePlayer;
                if (player != null)
                {
                    player.Kills = kills;
                    player.Deaths = deaths;
                }
            }
        }

        /// <summary>
        /// Unlike Statsinfo, these counts apply to the sender's own player.
        /// </summary>
        private void ReadOtherInfo(BasePlayer player)
        {
            player.Kills = PacketReader.ReadUInt16();
            player.Deaths = PacketReader.ReadUInt16();
        }
        #endregion

        #endregion
    }
}
