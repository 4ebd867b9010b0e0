/*
 * Sends a ServerPrepareGameMessage as four stream values, number, ready flag, seconds to start and
 * winner name, and reads them back in that order.
 */
namespace Assets.Code.Messages.Impl
{
    public class ServerPrepareGameNetMessage : INetMessage
    {
        public object Deserialize(PhotonStream ps)
        {
            return new ServerPrepareGameMessage
            {
                MsgNumber = (int) ps.ReceiveNext(),
                PrepareToStart = (bool) ps.ReceiveNext(),
                TimeToStart = (float) ps.ReceiveNext(),
                WinnerName = (string) ps.ReceiveNext()
            };
        }

        public void Serialize(PhotonStream ps, object msg)
        {
            var m = (ServerPrepareGameMessage) msg;
            ps.SendNext(m.MsgNumber);
            ps.SendNext(m.PrepareToStart);
            ps.SendNext(m.TimeToStart);
            // A null winner, as before any round ends, goes out as string.Empty.
            ps.SendNext(m.WinnerName ?? string.Empty);
        }
    }
}
