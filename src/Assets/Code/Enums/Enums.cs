/*
 * Three option sets, for arena size, bot handling and speed, each numbered 0 to 2 in declaration
 * order.
 */
namespace Assets.Code.Enums
{
    public enum ArenaSizeType
    {
        Small,
        Medium,
        Large
    }

    public enum BotsType
    {
        NoBots,
        BotsClearIfPlayerConnect,
        PlayerReplaceBot
    }

    public enum SpeedType
    {
        Low,
        Medium,
        High
    }
}
