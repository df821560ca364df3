/// <summary>
/// Gets scan range, reveal range and duration from a per-level settings array read off another
/// object's MineScannerLevelSettings, and disables itself in Start when that array is missing or
/// empty.
/// </summary>
public class EnergonMineScanner : HiddenObjectScanner
{
    public UnityEngine.GameObject levelSettingsSource;
    MineScannerLevelSetting[] levelSettings = null;
    
    public int level = 1;

    public override void Start()
    {
        base.Start();
        levelSettings = levelSettingsSource.GetComponent<MineScannerLevelSettings>().settings;

        if (levelSettings == null || levelSettings.Length <= 0 ) {
            Logging.Logger.Error(GameLog.MINING, "Level settings data is null or empty");
            this.enabled = false;
        } 
    }

    public override float GetScanRange()
    {
        // level is 1-based: level 1 reads settings[0], so level must stay between 1 and the array
        // length.
        return levelSettings[level-1].scanRange;
    }

    public override float GetRevealRange()
    {
        return levelSettings[level-1].revealRange;
    }

    public override float GetDuration()
    {
        return levelSettings[level-1].duration;
    }

 	//----------------------------------------------------------------
	// [RPC] functions - Called via network RPCs from client/server.
	
  	[UnityEngine.RPC]
	public override void SetScannerActive(bool status)
	{
        base.SetScannerActive(status);
    }


}
