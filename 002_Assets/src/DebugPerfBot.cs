using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Moves its camera over a grid on the terrain, turning through several headings at each point, and
/// records frame time for each step.
/// </summary>
public class DebugPerfBot : MonoBehaviour
{
  /// <summary>
  /// How many subdivisions, per axis, to break down a map.
  /// </summary>
  public int subDivisions = 8;   // Bigger number = more accurate frame capture
  /// <summary>
  /// How many runs, per axis, to break down a map.
  /// </summary>
  public int segments = 8;     // Bigger number, bigger image

  public TextID text;

  private float timer = 0;
  public float secondsOfWarmup = 1;                  // Let the lighting settle before gathering.
  [HideInInspector]
  public string sceneName = string.Empty;
  [HideInInspector]
  public bool finished;

  private Vector3 terrainSize;  //The terrain dimensions
  private Vector3 terrainMax;   //The terrain dimensions

  private int stepSizeX;
  private int stepSizeZ;

  private System.Collections.Generic.IEnumerator<int> statFunc;
  
  private float[,,] stats;
  private int width;
  private int height;
  
  private float min;
  private float max;
  private float average;
  
  private string outputFolder;

  private string qualityLevel;

  private int oldVsync;

  private Camera m_Camera;                    // Our debug camera, used for perf testing.
 
  private void OnEnable()
  {
    // Create an output folder of our data logs, organized by map name.
    outputFolder = "../../PerfLogs/" + (sceneName == string.Empty ? Application.loadedLevelName : sceneName);
    // Relative to the working directory; one folder per map.
    Directory.CreateDirectory(outputFolder);
  
    // Grab quality setting str.
    int quality = QualitySettings.GetQualityLevel();
    qualityLevel = QualitySettings.names[quality];

    oldVsync = QualitySettings.vSyncCount;

    // Find the terrain for pulling its data.
    Terrain terrain = GameObject.FindObjectOfType(typeof(Terrain)) as Terrain;
    if(terrain) {
      TerrainData terrainData = terrain.terrainData;
      if(terrainData) {
        //Start getting the heightmap details
        terrainSize = terrainData.size;
        terrainMax = terrainSize;

        // Slots 0..segments-1 hold one heading each; slot `segments` receives the per-cell
        // average.
        stats = new float[segments+1, subDivisions, subDivisions];  // Extra dimension for combined/average of all stats.
      
        width = stats.GetLength(2);
        height = stats.GetLength(1);
        // Truncated to whole units; e.g. a 1000-wide terrain with 8 subdivisions gives 125-unit
        // steps covering 0..875.
        stepSizeX = (int)(terrainSize.x / subDivisions);
        stepSizeZ = (int)(terrainSize.z / subDivisions);
    
        m_Camera = GameObject.FindObjectOfType(typeof(Camera)) as Camera;
        if(m_Camera) {
          // Toggle vsync to be blazingly fast.
          QualitySettings.vSyncCount = 0;
          // If no terrain or camera is found finished keeps its default of false and stats stays
          // null.
          finished = false;                 // Start!
        }
      }     
    }
  }

  void Update()
  {
    if (timer < secondsOfWarmup) {
      timer += Time.deltaTime;
      return;
    }
    
    if (finished == false) {
      if(statFunc == null) {
        statFunc = GatherStatistics();      // Start our coroutine
      }

      // Advances one sample per frame, so each stored value is the frame time after the camera was
      // moved.
      finished = !statFunc.MoveNext();      // Overlapping iteration untill finished.

      if (finished) {
      
        // Process, save individual runs.
        float lowestMin = 1.0f;
        float largestMax = 0.0f;
        float totalAvg = 0.0f;
        for (int i=0; i<segments; i++) {
          ProcessStats(i);            // Avg across all rows.
        
          WriteStatistics(string.Empty, i);
          WriteTexture(string.Empty, i);
          
          lowestMin = Mathf.Min(lowestMin, this.min);
          largestMax = Mathf.Max(largestMax, this.max);
          totalAvg += this.average;          
        }
        
        // Average all segments.
        min = lowestMin;
        max = largestMax;
        average = totalAvg / segments;
        
        ConsolidateData();                // Average heatmap (two segments per pixel)
        WriteStatistics("Stats", segments);
        WriteTexture("HeatMap", this.segments);
      }
    }
  }
  
  void OnDisable()
  {
    // Restore settings.
    QualitySettings.vSyncCount = oldVsync;

    statFunc = null;
  }

  IEnumerator<int> GatherStatistics()
  {
    for(int z = 0; z < height; z++) {
      for(int x = 0; x < width; x++) {
        for (int rot = 0; rot < segments; rot++) {

          // Rays cast down from terrain height over 1000 units; if nothing is hit the camera keeps
          // its previous position.
          Ray ray = new Ray(new Vector3(x * stepSizeX, terrainMax.y, z*stepSizeZ), Vector3.down);
          RaycastHit rayHit;
          if (Physics.Raycast(ray, out rayHit, 1000)) {   // Find the ground
            m_Camera.transform.position = new Vector3(rayHit.point.x, rayHit.point.y + 2, rayHit.point.z);
          }
          
          // Rotate the angle of the camera around.
          m_Camera.transform.rotation = Quaternion.Euler(0, (360.0f/segments) * rot, 0);
          
          yield return (x + (z * stats.GetLength(1)));
        
          // Recorded after the yield so the time covers the frame rendered from the new pose.
          stats[rot, z, x] = Time.deltaTime;
        }
      }
    }
  }

  void ProcessStats(int slot)
  {
    min = 1.0f;
    max = 0.0f;
    average = 0.0f;
    for(int z = 0; z < height; z++) {
      for (int x = 0; x < width; x++) {
        float f = stats[slot, z, x];
        min = Mathf.Min(f, min);
        max = Mathf.Max(f, max);
        average += f;
      }
    }
    // Width times height cells, one heading slot.
    average /= (width * height);
  }

  void WriteStatistics(string tag, int slot)
  {
    TextWriter txt = File.CreateText(outputFolder + "/" + tag + slot + ".txt");
    txt.WriteLine("; {0:G}", Application.loadedLevelName);
    txt.WriteLine("; {0:G} Quality:{1:G}", System.Environment.MachineName, qualityLevel);
    // Values are in seconds; the bracketed figures are the same values in milliseconds.
    txt.WriteLine("; Min:{0:F6}({1:F2}ms) Max:{2:F6}({3:F2}ms) Avg:{4:F6}({5:F2}ms)", min, min*1000, max, max*1000, average, average*1000);
    for(int z = 0; z < height; z++) {
      for(int x = 0; x < width; x++) {
        txt.Write(stats[slot, z, x]);
        if(x < width - 1) {
          txt.Write(", ");
        }
      }
      txt.Write("\r\n");
    }
    txt.Close();
  }

  void WriteTexture(string tag, int slot)
  {
    Texture2D t = new Texture2D(width, height, TextureFormat.RGB24, false);
    if (t) {
      // Rows are written from the top down; SetPixel uses the real z, so only the iteration order
      // changes.
      for(int z = height-1; z >= 0; z--) {   // Texture flipped vs realworld gameObject.
        for(int x = 0; x < width; x++) {
          float f = (stats[slot,z,x] - this.min) / (this.max - this.min);
          Color c = new Color(f, 0.0f, 1.0f - f);
          t.SetPixel(x, z, c);
        }
      }
      t.Apply();
    
      byte[] bytes = t.EncodeToPNG();

      File.WriteAllBytes(outputFolder + "/" + tag + slot + ".png", bytes);
    
      Destroy(t);
    }
  }
  
  /// <summary>
  /// Fills the extra slot with the mean over headings for each cell and computes overall min, max
  /// and mean.
  /// </summary>
  void ConsolidateData()                                // For averaging all the perf bot scripts across the various segments.
  {
    min = 1.0f;
    max = 0.0f;
    average = 0.0f;
    for(int z = 0; z < height; z++) {
      for (int x = 0; x < width; x++) {
        float combined = 0;
        for(int s=0;s<segments;s++) {
          float f = stats[s, z, x];
          min = Mathf.Min(f, min);
          max = Mathf.Max(f, max);
          average += f;
          combined += f;
        }       
         
        stats[segments, z, x] = combined/segments;          // Average the heatmap slot.
      }
    }
    // Divided by every sample over all headings, not just cells.
    average /= (width * height * segments); 
  }
}
