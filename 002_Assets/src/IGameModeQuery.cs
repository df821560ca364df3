using System.Collections.Generic;

/// <summary>Picks game modes out of a list.</summary>
public interface IGameModeQuery
{
    IEnumerable<GameMode> Query(IEnumerable<GameMode> gameModes);
}
