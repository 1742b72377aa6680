/// <summary>
/// Positive values index Game.Resources from 1; zero is no currency, and negative values are the
/// special currencies (free, store purchase, links and load-time creation).
/// </summary>
public enum Currency
{
    Deserialize = -9,
    SharkJump = -8,
    AlveLin = -7,
    MoreGames = -6,
    Twitter = -5,
    Facebook = -4,
    Review = -3,
    IAP = -2,
    Free = -1,
    None = 0,
    Standard = 1,
    Premium = 2,
    Prestige = 3
}
