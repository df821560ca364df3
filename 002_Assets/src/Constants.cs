global using HangarSettings = Constants;
/// <summary>
/// Constants related to the item database
/// </summary>
public static class Constants
{
    /// <summary>
    /// The order in which bots should be displayed (first element should be the first one displayed, last element should be displayed last)
    /// </summary>
    public static readonly string[] preferredAutobotOrder = { "A011", "A014", "A001", "A002", "A006", "A022", "A025", "A026", "A043", "A007", "A003", "A009", "A036", "A045" };
    /// <summary>
    /// The order in which bots should be displayed (first element should be the first one displayed, last element should be displayed last)
    /// </summary>
    public static readonly string[] preferredDecepticonOrder = { "A016", "A023", "A035", "A044", "A004", "A034", "A028", "A048", "A017", "A020", "A027", "A033", "A024", "A013" };
}
