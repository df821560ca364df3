/*
 * Asset holding a map's scene name, hard player cap, id, name text and portrait.
 */
using System;
using UnityEngine;

[Serializable]
public class Map : ScriptableObject
{
    public string sceneName;
    public int hardPlayerLimit;
    public WelreLia.MapId mapId;
    public TextID mapNameTextId;
    public string playerWaitingPortrait;
}
