/// <summary>
/// Internal join kinds numbered 0 to 3: create, join, join random, join-or-create.
/// </summary>
internal enum JoinType
{
    CreateGame = 0,
    JoinGame = 1,
    JoinRandomGame = 2,
    JoinOrCreateOnDemand = 3
}
