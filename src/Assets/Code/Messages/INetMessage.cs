/*
 * Contract for turning a message object into a PhotonStream and reading it back.
 */
namespace Assets.Code.Messages
{
    public interface INetMessage
    {
        object Deserialize(PhotonStream ps);

        void Serialize(PhotonStream ps, object msg);
    }
}
