/*
 * Lets the player pick a ruleset and a map for a challenge match from active game modes carrying a
 * ChallengeModeModification, with a Random entry first in each popup. Start builds lookups keyed
 * by localized names and fills both popups. The change handlers then narrow the maps to the chosen
 * ruleset, or move the ruleset to one offered on the chosen map, and push names, texts and images
 * into TUUIDataStore. On start the pair resolves to one game mode, chosen at random among matches,
 * and goes to the owner's ClientChallengeComponent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIChallengeScreen : MonoBehaviour
{
    /// <summary>
    /// Popup values are compared against these strings to tell a random choice from a named one, so
    /// a localized name equal to one of them would be handled as random.
    /// </summary>
    private readonly string MapRandomString = "Random";
    private readonly string RulesetRandomString = "Random";

    private bool showGameModeInfoText = false;

    private ClientChallengeComponent _challengeComponent = null;

    /// <summary>
    /// Keyed by the localized display name shown in the popups; two objects with the same localized
    /// name share one key and the later one wins.
    /// </summary>
    Dictionary<string, IGameModeRuleset> distinctRulesets = new Dictionary<string, IGameModeRuleset>();
    Dictionary<string, Map> distinctMaps = new Dictionary<string, Map>();
    private List<IGameMode> challengeGameModeList;

    public UIPopupList rulesetPopupList;
    public UIPopupList mapPopupList;

    /// <summary>
    /// Looked up lazily from the owner network user and cached; it stays null, and is retried on
    /// the next access, while no owner user exists.
    /// </summary>
    private ClientChallengeComponent ChallengeComponent
    {
        get
        {
            if (_challengeComponent == null && NetworkUserSingleton.instance.OwnerNetworkUser)
            {
                _challengeComponent = NetworkUserSingleton.instance.OwnerNetworkUser.GetComponent<ClientChallengeComponent>();
            }
            return _challengeComponent;
        }
    }

    void Start()
    {
        GameModeQuery requirements = new GameModeQuery();
        requirements.Add(GameModeQuery.ActiveGameMode());
        requirements.Add(GameModeQuery.ContainsModification<ChallengeModeModification>());

        challengeGameModeList = GameModeProvider.instance.GetGameModes(requirements);

        distinctRulesets.Clear();
        foreach (IGameModeRuleset ruleset in challengeGameModeList.Select(a => a.gameModeTemplateRuleset).Distinct())
        {
            string rulesetName = TextManager.Text(ruleset.RulesetNameTextId);
            distinctRulesets[rulesetName] = ruleset;
        }

        distinctMaps.Clear();
        foreach (Map map in challengeGameModeList.Select(a => a.map).Distinct())
        {
            string mapName = TextManager.Text(map.mapNameTextId);
            distinctMaps[mapName] = map;
        }

        AddAllRulesetPopupItems();
        AddAllMapPopupItems();

        RefreshMatchInfoVisualElements();
    }

    

    /// <summary>
    /// Rebuilds the ruleset popup with the random entry first, then every localized ruleset name in
    /// dictionary order.
    /// </summary>
    private void AddAllRulesetPopupItems()
    {
        rulesetPopupList.items.Clear();
        rulesetPopupList.items.Add(RulesetRandomString);

        foreach (string ruleset in distinctRulesets.Keys)
        {
            rulesetPopupList.items.Add(ruleset);
        }
    }

    private void AddAllMapPopupItems()
    {
        mapPopupList.items.Clear();
        mapPopupList.items.Add(MapRandomString);

        foreach (string map in distinctMaps.Keys)
        {
            mapPopupList.items.Add(map);
        }       
    }

    IEnumerable<string> tempMapNamesList;
    /// <summary>
    /// Limits the map popup to maps paired with the given ruleset by rulesetId; if the current map
    /// is not among them the first match is selected, and if none match the map falls back to
    /// random.
    /// </summary>
    private void FilterMapPopupItems(IGameModeRuleset _ruleset)
    {
        mapPopupList.items.Clear();
        mapPopupList.items.Add(MapRandomString);
        // Deferred query: Count, the loop and Contains each re-run it, calling TextManager.Text
        // again each time.
        tempMapNamesList = challengeGameModeList.Where(gm => gm.gameModeTemplateRuleset.rulesetId == _ruleset.rulesetId )
                                                .Select(c => TextManager.Text(c.map.mapNameTextId));

        if (tempMapNamesList.Count() > 0)
        {
            foreach(string item in tempMapNamesList)
            {
                mapPopupList.items.Add(item);
            }
            
            if (!tempMapNamesList.Contains(mapPopupList.value))
            {
                mapPopupList.value = tempMapNamesList.FirstOrDefault();
            }
        }
        else
        {
            mapPopupList.value = MapRandomString;
        }
    }

    IEnumerable<string> tempRulesetNamesList;
    /// <summary>
    /// Keeps a named ruleset consistent with a newly chosen map: a random ruleset is left alone,
    /// and a named one not offered on this map is replaced by the first that is, or by random when
    /// the map has no game modes.
    /// </summary>
    private void UpdateSelectedRuleset(Map _map)
    {
        if (rulesetPopupList.value != RulesetRandomString)
        {
            tempRulesetNamesList = challengeGameModeList.Where(gm => gm.map.mapId == _map.mapId)
                                                   .Select(c => TextManager.Text(c.gameModeTemplateRuleset.RulesetNameTextId));

            if (tempRulesetNamesList.Count() > 0)
            {
                if (!tempRulesetNamesList.Contains(rulesetPopupList.value))
                {
                    rulesetPopupList.value = tempRulesetNamesList.FirstOrDefault();
                }
            }
            else
            {
                rulesetPopupList.value = RulesetRandomString;
            }
        } 
    }


    /// <summary>
    /// Named entries are looked up in the dictionaries, so each popup value must be its random
    /// string or a key filled in Start.
    /// </summary>
    private void RefreshMatchInfoVisualElements()
    {
        // update popup value in CBEB
        TUUIDataStore.instance.SetValue<string>("PlayerWaiting.RulesetName", rulesetPopupList.value);
        if (rulesetPopupList.value != RulesetRandomString)
        {
            TUUIDataStore.instance.SetValue<string>("PlayerWaiting.RulesetDesc", TextManager.Text(distinctRulesets[rulesetPopupList.value].modeDesc));
            TUUIDataStore.instance.SetValue<string>("PlayerWaiting.RulesetIcon", distinctRulesets[rulesetPopupList.value].groundbridgeIcon);
        }
        else
        {
            TUUIDataStore.instance.SetValue<string>("PlayerWaiting.RulesetDesc", "This match will start with a mission chosen at random.");
            TUUIDataStore.instance.SetValue<string>("PlayerWaiting.RulesetIcon", "Grounbridge_Icon_Random");
        }

        // update popup value in CBEB
        TUUIDataStore.instance.SetValue<string>("PlayerWaiting.MapName", mapPopupList.value);
        if (mapPopupList.value != MapRandomString)
        {
            TUUIDataStore.instance.SetValue<string>("PlayerWaiting.MapImage", distinctMaps[mapPopupList.value].playerWaitingPortrait);
        }
        else
        {
            TUUIDataStore.instance.SetValue<string>("PlayerWaiting.MapImage", "Queuing_Preview_RANDOM");
        }

    }



    /// <summary>
    /// Refreshes the display first, then reshapes the map popup: a named ruleset filters the maps,
    /// random restores every map.
    /// </summary>
    public void OnRulesetFilterChange()
    {
        RefreshMatchInfoVisualElements();

        if (rulesetPopupList.value != RulesetRandomString)
        {
            FilterMapPopupItems(distinctRulesets[rulesetPopupList.value]);
        }
        else
        {
            AddAllMapPopupItems();
        }
    }

    /// <summary>
    /// Only a named map can force a ruleset change; choosing the random map leaves the ruleset as
    /// it is.
    /// </summary>
    public void OnMapFilterChange()
    {
        RefreshMatchInfoVisualElements();

        if (mapPopupList.value != MapRandomString)
        {
            UpdateSelectedRuleset(distinctMaps[mapPopupList.value]);
        }
    }

    /// <summary>
    /// Example: named ruleset, random map, three matching modes; Random.Range(0, 3) returns index
    /// 0, 1 or 2, since the integer overload excludes its upper bound. Returns null when nothing
    /// matches.
    /// </summary>
    private IGameMode FindSelectedGameMode(string selectedRuleset, string selectedMap )
    {
        // Becomes true only when both ruleset and map are named, and is passed on with the result.
        showGameModeInfoText = false;

        // find all combination with rules 
        if (selectedRuleset == RulesetRandomString && selectedMap == MapRandomString)
        {
            if (challengeGameModeList.Count == 0)
            {
                return null;
            }
            return challengeGameModeList[UnityEngine.Random.Range(0,challengeGameModeList.Count)];
        }

        List<IGameMode> result;

        if (selectedRuleset == RulesetRandomString)
        {
            result = challengeGameModeList.Where(gm => gm.map.mapId == distinctMaps[selectedMap].mapId).ToList();
        }
        else if (selectedMap == MapRandomString)
        {
            result = challengeGameModeList.Where(gm => gm.gameModeTemplateRuleset.rulesetId == distinctRulesets[selectedRuleset].rulesetId).ToList();
        }
        else
        {
            showGameModeInfoText = true;
            result = challengeGameModeList.Where(gm => gm.gameModeTemplateRuleset.rulesetId == distinctRulesets[selectedRuleset].rulesetId && gm.map.mapId == distinctMaps[selectedMap].mapId).ToList();
        }

        if (result.Count == 0)
        {
            return null;
        }
       
        return result[UnityEngine.Random.Range(0,result.Count)];
    }


    /// <summary>
    /// Reads the popup values at click time; a null result only logs a warning and starts nothing.
    /// </summary>
    public void OnStartClicked()
    {        
        var gameMode = FindSelectedGameMode(rulesetPopupList.value, mapPopupList.value);

        if (gameMode != null)
        {
            ChallengeComponent.StartChallengeButtonClicked(gameMode, showGameModeInfoText);
        }
        else
        {
            Debug.LogWarning("Can't find gamemode for [ruleset: " + rulesetPopupList.value + ", " + "map: " + mapPopupList.value + "]");
        }
        
    }
    
    public void OnCancelClicked()
    {
        ChallengeComponent.CancelChallengeButtonClicked();
    }
}
