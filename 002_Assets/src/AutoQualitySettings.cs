using Logging;
using UnityEngine;

// This class applies and works out a sensible quality settings value to use
// for the game client the first time it is run.
// Takes into account performance, resolution, VRAM and CPU.
// Once saved via the UI, the value is saved as a player preference and 
// will be used each time effectively overriding the automatic setting
public class AutoQualitySettings : MonoBehaviour
{
    // basically the quality setting should sit between 20 and 60 fps at all times
    const float minAcceptableFramerate = 30;

    // do not change this name without extreme caution
    // there are likely/possibly databases and such that reference this string
    const string qualitySettingsPlayerPrefKey = "QualitySettings.QualityLevel"; 


    void Start()
    {
        // Defaults to the highest level; both branches below overwrite it.
        int newQualityLevel = QualitySettings.names.Length - 1;
        if (PlayerPrefs.HasKey(qualitySettingsPlayerPrefKey))
        {
            // load in the saved preference and use if it exists
            newQualityLevel = PlayerPrefs.GetInt(qualitySettingsPlayerPrefKey);
            Logging.Logger.Info(GameEngineLog.CLIENT, "AutoQualitySettings found existing PlayerPrefs value of " + newQualityLevel);
        }
        else
        {
            // figure out what quality setting to use based on hardware stats
            newQualityLevel = GuessAppropriateQuality();
            Logging.Logger.Info(GameEngineLog.CLIENT, "AutoQualitySettings guessed an appropriate quality of " + newQualityLevel);
        }

        // use the values
        QualitySettings.SetQualityLevel(newQualityLevel);
        int setQualityLevel = QualitySettings.GetQualityLevel();
        // SetQualityLevel may pick a different level than asked, so the level in effect is read
        // back and logged.
        if (newQualityLevel != setQualityLevel)
        {
            Logging.Logger.Info(GameEngineLog.CLIENT, "AutoQualitySettings desired quality level " + newQualityLevel +
                " but ended up with " + setQualityLevel);
        }

        // Indexes names with the level actually set, not the one requested.
        Logging.Logger.Info(GameEngineLog.CLIENT, "AutoQualitySettings set the quality to: " + QualitySettings.names[setQualityLevel]);
    }

    // this can be used to save the current quality setting as the default for any settings
    // recorded from this machine
    public static void SaveQualityAsPreference()
    {
        // Saves whatever level is active now, so the next Start skips hardware guessing entirely.
        PlayerPrefs.SetInt(qualitySettingsPlayerPrefKey, QualitySettings.GetQualityLevel());
        Logging.Logger.Info(GameEngineLog.CLIENT, "AutoQualitySettings saved quality preference to " + QualitySettings.GetQualityLevel());
    }

    // just until it can be tested this really have any real use in the game, 
    // provided in case of issues as a way to delete the stored preference 
    // settings in case they contribute to any regression testing or debugging
    public static void ClearQualityPreference()
    {
        PlayerPrefs.DeleteKey(qualitySettingsPlayerPrefKey);
        Logging.Logger.Info(GameEngineLog.CLIENT, "AutoQualitySettings cleared the quality preference record");
    }

    public static int GuessAppropriateQuality()
    {
        // not all platforms seemed to return relevant values for the performance
        int graphicsPerformance = SystemInfo.graphicsPixelFillrate;
        int shaderLevel = SystemInfo.graphicsShaderLevel;
        int videoMemorySize = SystemInfo.graphicsMemorySize;
        int processorCount = SystemInfo.processorCount;


        // try and figure out something based n hardware to use if there are no stored preferences
        if (graphicsPerformance < 0)
        {
            // look up the shader level like a strange form of performance lookup table
            if (shaderLevel < 10)
            {
                graphicsPerformance = 1000;
            }
            else if (shaderLevel < 20)
            {
                graphicsPerformance = 1300;
            }
            else if (shaderLevel < 30)
            {
                graphicsPerformance = 2000;
            }
            else
            {
                graphicsPerformance = 3000;
            }

            // increase for higher cpu counts
            if (processorCount >= 6)
            {
                // E.g. shader level 30, eight cores and 1024 MB gives 3000 * 3 * 2 = 18000.
                graphicsPerformance *= 3;
            }
            else if (processorCount >= 3)
            {
                graphicsPerformance *= 2;
            }

            // increase or decrease based on the video memory size
            if (videoMemorySize >= 512)
            {
                graphicsPerformance *= 2;
            }
            else if (videoMemorySize <= 128)
            {
                graphicsPerformance /= 2;
            }
        }

        // resolution takes into account clients with lots of memory but with a screen resolution that is small
        float pixelAmountPerformanceScaling = ((Screen.width * Screen.height) + 120000) * 0.00003f; 

        // trigger levels to determine if a different level needs be chosen
        // all dependencies on this list must update
        float[] minAcceptablePerformanceHistory = new[] {  
			5,
            minAcceptableFramerate,//(ENum.ExtremeLow) 
            80, //(low) 
            130, //(med) 
            200, //(high) 
            320  //(Extreme) 
        };

        // pick one appropriately, taking the performance into account and the potentially lower framerate
        int newQualityLevel = 0;
        // Climbs while performance beats the next bar; with a scale of 65.8 and 18000, 18000
        // exceeds 320*65.8 = 21056? No, so it stops at level 4 (200*65.8 = 13160 is passed).
        while (newQualityLevel < QualitySettings.names.Length - 1 && 
                graphicsPerformance > pixelAmountPerformanceScaling * minAcceptablePerformanceHistory[newQualityLevel + 1])
        {
            ++newQualityLevel;
        }
        return newQualityLevel;
    }
}
