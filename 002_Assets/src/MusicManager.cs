using System.Collections.Generic;
using UnityEngine;
using WelreLia;

public class MusicManager : MonoBehaviour
{
    [System.Serializable]
    public class SetIdAndMusicId
    {
        public RandomMusicSet setId;
        public Music musicId;
    }
    
    [SerializeField]
    List<SetIdAndMusicId> allMusic;
    
    Dictionary<RandomMusicSet, List<Music>> randomMusicLookup;

    /// <summary>
    /// Returns Music.None for an unknown set or an empty set. The lookup is built once on first
    /// use; after that allMusic changes need RefreshDictionary.
    /// </summary>
    public Music GetRandomMusic(RandomMusicSet setType = RandomMusicSet.Default)
    {
        // could make this more efficent with the C++ style of only
        // refreshing the lookup when dirty based on whether or not
        // the list changes. Chances are there will only be one instance
        // of this class, so the lookup dictionary shouldn't change often.
        if (randomMusicLookup == null)
            RefreshDictionary();

        Music result = Music.None;
        List<Music> music;
        if (randomMusicLookup.TryGetValue(setType, out music))
        {
            if (music.Count > 0)
                result = music[Random.Range(0, music.Count)];
        }

        return result;
    }

    public void RefreshDictionary()
    {
        // could make this more efficent with the C++ style of only
        // refreshing the lookup when dirty based on whether or not
        // the list changes. Chances are there will only be one instance
        // of this class, so the lookup dictionary shouldn't change often.
        randomMusicLookup = new Dictionary<RandomMusicSet, List<Music>>();

        // A null list still leaves an empty dictionary, so GetRandomMusic never looks things up in
        // null.
        if (allMusic == null)
            return;

        foreach (SetIdAndMusicId idPair in allMusic)
        {
            List<Music> music;
            if (!randomMusicLookup.TryGetValue(idPair.setId, out music))
            {
                music = new List<Music>();
                randomMusicLookup.Add(idPair.setId, music);
            }

            // Duplicate pairs are dropped so that repeats do not bias the random pick.
            if (!music.Contains(idPair.musicId))
                music.Add(idPair.musicId);
        }
    }
}
