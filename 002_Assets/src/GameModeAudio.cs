global using Ca = GameModeAudio;
using GameModeDefinition = Cln;
public class GameModeAudio {
  /// <summary>
  /// Each getter falls back to the type's default, or null, when no game mode is set.
  /// </summary>
  public static WelreLia.Music GetMusicForCurrentGameMode() {
    WelreLia.Music music = default(WelreLia.Music);
    GameModeDefinition gameMode = GameModeManager.Get().GameMode;
    if (gameMode != null) {
      music = gameMode.music;
    }
    return music;
  }

  public static WelreLia.RandomMusicSet GetRandomMusicSetForCurrentGameMode() {
    WelreLia.RandomMusicSet musicSet = default(WelreLia.RandomMusicSet);
    GameModeDefinition gameMode = GameModeManager.Get().GameMode;
    if (gameMode != null) {
      musicSet = gameMode.musicRandomSet;
    }
    return musicSet;
  }

  public static string GetAudioMixerPresetForCurrentGameMode() {
    GameModeDefinition gameMode = GameModeManager.Get().GameMode;
    if (gameMode != null) {
      return gameMode.audioMixerPreset;
    }
    return null;
  }
}
