using System.Collections.Generic;

/// <summary>Picks game modes out of a list.</summary>
public interface IGameModeQuery
{
    List<GameMode> Query(IEnumerable<GameMode> gameModes);
}
