/// <summary>
/// Reads music, a random music set and a mixer preset name from the game mode that GameModeManager
/// currently holds. With no active game mode, the music getters return their types' default values
/// and the preset getter returns null.
/// </summary>
public class GameModeAudio {
  public static WelreLia.Music GetMusicForCurrentGameMode() {
    WelreLia.Music music = default(WelreLia.Music);
    IGameMode gameMode = GameModeManager.Get().GameMode;
    if (gameMode != null) {
      music = gameMode.music;
    }
    return music;
  }

  public static WelreLia.RandomMusicSet GetRandomMusicSetForCurrentGameMode() {
    WelreLia.RandomMusicSet musicSet = default(WelreLia.RandomMusicSet);
    IGameMode gameMode = GameModeManager.Get().GameMode;
    if (gameMode != null) {
      musicSet = gameMode.musicRandomSet;
    }
    return musicSet;
  }

  public static string GetAudioMixerPresetForCurrentGameMode() {
    IGameMode gameMode = GameModeManager.Get().GameMode;
    if (gameMode != null) {
      return gameMode.audioMixerPreset;
    }
    return null;
  }
}
