/*
 * Turns a ServerInGameMessage into a flat run of PhotonStream values and back. Serialize writes
 * the message number, the rider count, then per rider six fields and one coordinate array.
 * Deserialize must read the same values in the same order and types, or every later cast fails.
 */
using Assets.Code.Game;

namespace Assets.Code.Messages.Impl
{
    /// <summary>
    /// Writes the message number and the rider count, then for each rider its fields, with the
    /// positions as one float array of X, Y pairs.
    /// </summary>
    public class ServerInGameNetMessage : INetMessage
    {
        public object Deserialize(PhotonStream ps)
        {
            var msg = new ServerInGameMessage {MsgNumber = (int) ps.ReceiveNext()};
            msg.Players = new ServerInGameMessage.ServerPlayerData[(int) ps.ReceiveNext()];
            for (var i = 0; i < msg.Players.Length; i++)
            {
                var pl = new ServerInGameMessage.ServerPlayerData
                {
                    Id = (int) ps.ReceiveNext(),
                    Name = (string) ps.ReceiveNext(),
                    Direction = (int) ps.ReceiveNext(),
                    ColorIndex = (int) ps.ReceiveNext(),
                    State = (PlayerStateEnum) (int) ps.ReceiveNext(),
                    Speed = (float) ps.ReceiveNext()
                };
                var coords = (float[]) ps.ReceiveNext();
                // Two floats per point, so an odd trailing float is dropped; [0, 0, 10, 0] gives
                // (0, 0) and (10, 0).
                pl.Positions = new ServerInGameMessage.Position[coords.Length / 2];
                for (var j = 0; j < pl.Positions.Length; j++)
                {
                    pl.Positions[j] = new ServerInGameMessage.Position {X = coords[j * 2], Y = coords[j * 2 + 1]};
                }
                msg.Players[i] = pl;
            }
            return msg;
        }

        public void Serialize(PhotonStream ps, object msg)
        {
            var m = (ServerInGameMessage) msg;
            ps.SendNext(m.MsgNumber);
            ps.SendNext(m.Players.Length);
            foreach (var pl in m.Players)
            {
                ps.SendNext(pl.Id);
                // A null name is sent as string.Empty and arrives that way, not as null.
                ps.SendNext(pl.Name ?? string.Empty);
                ps.SendNext(pl.Direction);
                ps.SendNext(pl.ColorIndex);
                // State travels as its int value and is cast back to PlayerStateEnum on read.
                ps.SendNext((int) pl.State);
                ps.SendNext(pl.Speed);
                var coords = new float[pl.Positions.Length * 2];
                for (var j = 0; j < pl.Positions.Length; j++)
                {
                    coords[j * 2] = pl.Positions[j].X;
                    coords[j * 2 + 1] = pl.Positions[j].Y;
                }
                ps.SendNext(coords);
            }
        }
    }
}
