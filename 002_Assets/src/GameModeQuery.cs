/*
 * Filters game modes by combining predicate functions with a logical AND. Callers build the query
 * from the constructors and Add, then run Query over a sequence of modes or IsValid on a single
 * mode. Each predicate is evaluated freshly on every call, so predicates that read outside state
 * see that state as it is at call time. The static factories return ready-made predicates that
 * match a mode's name, base name, provider availability, faction or active modifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// Holds a list of predicates over IGameMode and keeps a mode only when every predicate accepts it; an
/// empty list accepts every mode.
/// </summary>
public class GameModeQuery
{
    /// <summary>
    /// Order does not affect the result, since every predicate must return true for a mode to pass.
    /// </summary>
    List<Func<IGameMode, bool>> queries;
    public GameModeQuery()
    {
        queries = new List<Func<IGameMode, bool>>();
    }
    public GameModeQuery(Func<IGameMode, bool> query)
    {
        queries = new List<Func<IGameMode, bool>>();
        queries.Add(query);
    }
    public void Add(Func<IGameMode, bool> query)
    {
        queries.Add(query);
    }
    public List<IGameMode> Query(IEnumerable<IGameMode> modes)
    {
        // A null sequence gives null rather than an empty list, so callers must check for it.
        if(modes == null)
        {
            return null;
        }
        // TrueForAll on an empty list returns true, so a query with no predicates keeps every mode
        // in the sequence.
        Func<IGameMode, bool> matchesAll = ((IGameMode mode) =>
        {
            return queries.TrueForAll((Func<IGameMode, bool> q) =>
            {
                return q(mode);
            });
        });
        return modes.Where(matchesAll).ToList();
    }
    public bool IsValid(IGameMode mode)
    {
        Predicate<Func<IGameMode, bool>> matches = ((Func<IGameMode, bool> q) =>
        {
            return q(mode);
        });
        // A null mode is rejected before any predicate runs, so predicates never receive null
        // through IsValid.
        return mode == null ? false : queries.TrueForAll(matches);
    }
    public static Func<IGameMode, bool> MatchName(string name)
    {
        return ((IGameMode mode) =>
        {
            return mode.name == name;
        });
    }
    public static Func<IGameMode, bool> MatchBaseName(string name)
    {
        return ((IGameMode mode) =>
        {
            return mode.BaseName == name;
        });
    }
    public static Func<IGameMode, bool> ActiveGameMode()
    {
        return ((IGameMode mode) =>
        {
            // Reads the provider singleton each time the predicate runs, so the outcome can change
            // between calls.
            return RegistrySingleton<GameModeProvider>.instance.IsGameModeAvailable(mode);
        });
    }
    public static Func<IGameMode, bool> Faction(Faction faction)
    {
        return ((IGameMode mode) =>
        {
            // Modes that are not faction specific pass for any faction; faction-specific modes
            // pass only when their allowed faction equals the one captured here.
            if(!mode.isFactionSpecific)
            {
                return true;
            }
            if(mode.isFactionSpecific && mode.allowedFaction == faction)
            {
                return true;
            }
            return false;
        });
    }
    public static Func<IGameMode, bool> Tier(GameModeTier tier)
    {
        return ((IGameMode mode) =>
        {
            return true;
        });
    }
    public static Func<IGameMode, bool> QuickMatch(GameModeTier tier)
    {
        return ((IGameMode mode) =>
        {
            return mode.IsEnabledInQuickMatch;
        });
    }
    public static Func<IGameMode, bool> ContainsModification(GameModeModification modification)
    {
        return ((IGameMode mode) =>
        {
            // Matches by name, so a different GameModeModification instance that has the same name
            // still counts as present.
            return mode.ActiveModifications.Exists((GameModeModification m) =>
            {
                return m.name == modification.name;
            });
        });
    }
    public static Func<IGameMode, bool> ContainsModification<TModification>() where TModification : GameModeModification
    {
        return ((IGameMode mode) =>
        {
            return GameModeModifications.HasActiveModification<TModification>(mode);
        });
    }
    public static Func<IGameMode, bool> MatchModifications(List<GameModeModification> modifications)
    {
        return ((IGameMode mode) =>
        {
            // Both null gives a match and exactly one null gives no match. Otherwise both name
            // lists are sorted and compared element by element, so order does not matter but
            // duplicates do: ["B","A"] matches ["A","B"], while ["A","A"] does not match ["A"].
            // Two empty lists match.
            if(modifications == null && mode.ActiveModifications == null)
            {
                return true;
            }
            if(modifications == null || mode.ActiveModifications == null)
            {
                return false;
            }
            return mode.ActiveModifications.OrderBy<GameModeModification, string>((GameModeModification m) =>
            {
                return m.name;
            }).Select<GameModeModification, string>((GameModeModification m) =>
            {
                return m.name;
            }).SequenceEqual<string>(modifications.OrderBy<GameModeModification, string>((GameModeModification m) =>
            {
                return m.name;
            }).Select<GameModeModification, string>((GameModeModification m) =>
            {
                return m.name;
            }));
        });
    }
}
