/*
 * Runs a scene-by-scene performance pass driven by a three-state machine in Update. Start builds
 * the scene list from the GameModeTable prefab, reads command-line overrides, then clears the
 * current scene and loads the first one additively. State 0 waits for the load and enables the
 * DebugPerfBot found on a camera, state 1 waits for that bot to report finished, and state 2 moves
 * to the next scene or quits. All progress lives in static fields shared by these steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;  
using System.Linq;
using System.IO;
using Logging;

/// <summary>
/// Utility to walk through all scenes, gather perf, and save maps/screenshots/logs automatically.
/// 
/// Set the default scene to something empty before running.
/// Set the segments/subdivisions short, as the map length counter also uses these values for limiting behaviour.
/// </summary>
public class DebugPerfAllScenes : MonoBehaviour
{
  static string SceneRoot = "Assets/SharedWithServer/Scenes/";

  static string[] listScenes;
  /// <summary>
  /// Marks the scenes already picked when a map count limit makes the order random.
  /// </summary>
  static bool[] listScenesProcessed;
  /// <summary>
  /// Number of scenes finished so far; when no limit is set, this is also the next index.
  /// </summary>
  static int sceneCount = 0;
  static int currentSceneIdx = 0;         // index of the current scene we're processing
  static int stateIdx = 0;                // current processing state
  static int mapCountLimit = 0;           // cmdline read limit.  Ignored if set to 0.
  static int overrideSubDiv = -1;          // cmdline read value, if set
  static int overrideSegs = -1;            // cmdline read value, if set
  static AsyncOperation async;

  static DebugPerfBot scrPerf;

  void Start()
  {
    listScenes = GenerateGameModeMapList(SceneRoot);
    listScenesProcessed = new bool[listScenes.Count()];

    ReadArgsFromCommandLine();
    // DateTime.Now.Millisecond is 0..999, so at most a thousand distinct random orders can occur.
    UnityEngine.Random.seed = DateTime.Now.Millisecond;
    ProcessScene(GetCurrentSceneName());
  }

  void ReadArgsFromCommandLine()
  {
    Logger.Info(GameLog.DEBUG, "DebugPerfAllScenes::ReadArgsFromCommandLine found args:");

    string[] args = System.Environment.GetCommandLineArgs();

    foreach (string a in args) {
      // Only key=value arguments are read, for example seg=4. For a=b=c the value is b, and
      // int.Parse throws on a non-numeric value.
      string[] parts = a.Split('=');
      if (parts.Length < 2) {
        continue;
      }

      switch (parts[0]) {
       case "subdiv":
         overrideSubDiv = int.Parse(parts[1]);
         Logger.Info(GameLog.DEBUG, "  ARG: subdiv=" + overrideSubDiv);
         break;
       case "seg":
         overrideSegs = int.Parse(parts[1]);
         Logger.Info(GameLog.DEBUG, "  ARG: seg=" + overrideSegs);
        break;
       case "mapCountLimit":
         DebugPerfAllScenes.mapCountLimit = int.Parse(parts[1]);
         Logger.Info(GameLog.DEBUG, "  ARG: mapCountLimit=" + DebugPerfAllScenes.mapCountLimit);
        break;		   
       default:
         break;
      }
    }
  }

  private void ProcessScene(string sceneName)
  {
    Logger.Info(GameLog.DEBUG, "DebugPerfAllScenes::ProcessScene -- Processing Scene " + sceneName);

    // A call made while a load is still pending is ignored.
    if (async != null) {
      return;
    }

    List<GameObject> allRootObjs = GetAllRootObjects();
    foreach (GameObject o in allRootObjs) {
      // Every root object except the one running this script is destroyed, so the previous scene's
      // objects are gone before the next additive load.
      if(o != this.gameObject) Destroy(o);
    }
    
    Resources.UnloadUnusedAssets();     // Frees up memory from last loaded scene (to avoid oom).
    System.GC.Collect();                // Start garbage cleanup.

    async = Application.LoadLevelAdditiveAsync(sceneName);
    if (async != null) {
      async.allowSceneActivation = true;
    }
    
    // Update polls the new load from state 0.
    stateIdx = 0;
  }

  private void StartPerf() 
  {
   Camera[] allCamera = Camera.allCameras;
   foreach (Camera cam in allCamera) {
      GameObject obj = cam.gameObject;
      if (obj != null) {
        // The first camera carrying a DebugPerfBot is configured and enabled, and the overrides
        // apply only when greater than zero. If no camera has one, scrPerf ends up null and Update
        // skips the scene.
        DebugPerfAllScenes.scrPerf = obj.GetComponent<DebugPerfBot>();
        if (scrPerf != null) {
          DebugPerfAllScenes.scrPerf.sceneName = GetCurrentSceneName();  // Change folder to current map name.
          
          if(overrideSegs > 0) {
            scrPerf.segments = overrideSegs;
          }
          if(overrideSubDiv > 0) {
            DebugPerfAllScenes.scrPerf.subDivisions = DebugPerfAllScenes.overrideSubDiv;
          }
       
          scrPerf.enabled = true;
          break;
        }
      }
    }
  }
  
  void Update()
  {
    switch (stateIdx) {
     case 0:
      if (async != null) {
        if (async.isDone) {
          async = null;
          stateIdx = 1;
          StartPerf();
          
          if (scrPerf == null) {           // Skip this scene, didn't find expected script
            stateIdx = 2;
          }
          
        }
      }
      else {
        // A null handle means the load did not start, so the scene is skipped.
        stateIdx = 2;
        scrPerf = null;
      }
      break;
     case 1:
      {
        if (scrPerf.finished) {
          stateIdx = 2;
          scrPerf = null;        
        }
      }
      break;
     case 2:
      {
        AdvanceToNextScene();
        
        // Check count on list or limit.
        int max = mapCountLimit == 0 ? listScenes.Count() : mapCountLimit; 
        // With no limit the whole list is run; with 10 scenes and mapCountLimit=3, the runner
        // quits after three.
        if (sceneCount < max) {
          ProcessScene(GetCurrentSceneName());
        }
        else {
          Logger.Info(GameLog.DEBUG, "DebugPerfAllScenes::ProcessScene -- Finished.");
          Application.Quit();  // Requires a "real" build.
        }
      }
      break;                
     default:
      break;
    }
  }
  
  void AdvanceToNextScene()
  {
    sceneCount++;
    currentSceneIdx = GetNextSceneIdxToProcess();
  }
  
  string GetCurrentSceneName()
  {
    return listScenes[currentSceneIdx];
  }
  
  int GetNextSceneIdxToProcess()
  {
    // Without a limit, scenes run in list order. After the last scene the index equals the list
    // length, but Update's count check stops before that index is used.
    int idx = sceneCount;
    
    // Select a random map when we're limiting the amount.
    if(mapCountLimit > 0) {
      // With a limit, up to list-length random picks are tried to find an unprocessed scene; if
      // all of them land on processed ones, the last pick is returned anyway.
      for(int i=0; i<listScenes.Count(); i++) {
        idx = UnityEngine.Random.Range(0, listScenes.Count());
        if(listScenesProcessed[idx] == false) {
          listScenesProcessed[idx] = true;
          break;
        }
      }
    }
    
    return idx;
  }
  
  List<GameObject> GetAllRootObjects()
  {
    List<GameObject> result = new List<GameObject>();
    GameObject[] objects = (GameObject[])FindObjectsOfType(typeof(GameObject)); 
    foreach (GameObject obj in objects) { 
      // Only objects without a parent are returned, so destroying them also removes their
      // children.
      if (obj.transform.parent == null) {
        result.Add(obj);
      }
    }  
    return result;
  }

  private static string[] GenerateGameModeMapList(string root)
  {
    // Returns null when the prefab is missing and an empty array when its component is missing;
    // modes without a map are logged and skipped.
    List<string> allMaps = new List<string>();

    GameObject tableObj = Resources.Load("GameModeTable", typeof(GameObject)) as GameObject;

    if(tableObj != null) {
      GameModeTable table = tableObj.GetComponent<GameModeTable>();
      
      if(table != null) {
        foreach(GameModeImpl gmi in table.GameModes) {
          if(gmi != null && gmi.map != null)
            allMaps.Add(gmi.map.sceneName);
          else
            Logger.Error(GameLog.DEBUG, "ERROR - Map missing from GameMode " + ((gmi != null)? gmi.name : "<null>")); 
        }
      } else {
        Logger.Error(GameLog.DEBUG, "ERROR - GameModeTable component missing"); 
      }         
    } else {
      Logger.Error(GameLog.DEBUG, "ERROR - Can't generate game mode map list.  Check GameModeTable prefab."); 
      return null;
    }

    return (allMaps.ToArray()); 
  }

  static string FindFileWithName(string path, string target)
  {
    System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(path);
    System.IO.DirectoryInfo[] subdir = di.GetDirectories();
    // path is joined to target as a plain string, so it must end with a separator. Subfolders are
    // searched depth first, and backslashes in the result become forward slashes.
    if (System.IO.File.Exists(path + target)) {
      string t = path + target;
      return t.Replace('\\','/');
    } else {
      foreach (System.IO.DirectoryInfo dir in subdir) {
        string res = FindFileWithName(dir.ToString() + "/", target);
        if (res != null) {
          return res;
        }
      }
    }
    return null;
  }
}
