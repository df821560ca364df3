/*
 * A serializable scoreboard row for one player. WriteMyClass and ReadMyClass form a uLink codec
 * pair that passes name, view id, kills, deaths and the in-game flag through a BitStream.
 */
using System;
using uLink;

[Serializable]
public class PlayerDataUI {
  public string m_name = string.Empty;
  public NetworkViewID m_viewID = NetworkViewID.unassigned;
  public int m_kills;
  public int m_deaths;
  public bool m_localPlayer;
  
  public bool m_inGame = true;
    
  public PlayerDataUI(string name, NetworkViewID viewID, bool localPlayer = false) {
    m_name = name;
    m_viewID = viewID;
    m_localPlayer = localPlayer;
  }

  public PlayerDataUI() {
    
  }
  
  public static void WriteMyClass(BitStream stream, object value, params object[] codecOptions) {
    PlayerDataUI data = (PlayerDataUI)value;
    // The read order in ReadMyClass must match this write order field by field.
    stream.Write(data.m_name);
    stream.Write(data.m_viewID);
    stream.Write(data.m_kills);
    stream.Write(data.m_deaths);
    stream.Write(data.m_inGame);
  }
  
  public static object ReadMyClass(BitStream stream, params object[] codecOptions) {
    // m_localPlayer is not in the stream, so a copy that is read back keeps false.
    PlayerDataUI data = new PlayerDataUI();
    data.m_name = stream.Read<string>();
    data.m_viewID = stream.Read<NetworkViewID>();
    data.m_kills = stream.Read<int>();
    data.m_deaths = stream.Read<int>();
    data.m_inGame = stream.Read<bool>();
    return data;
  }
}
