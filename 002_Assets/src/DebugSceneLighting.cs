/*
 * Draws a debug overlay, in both edit and play mode, showing the loaded level's name. When a main
 * camera exists, it also shows the camera's actual rendering path, its depth texture mode, the
 * counts of enabled and shadow-casting lights, and whether HDR is on. Awake keeps the object
 * across scene loads.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DebugSceneLighting : MonoBehaviour
{
    void Awake()
    {
      DontDestroyOnLoad(this.gameObject);
    }

    void OnGUI()
    {
      GUI.Label(new Rect(10, 10, 500, 20), Application.loadedLevelName);
      
      if(!Camera.main) {
        return;
      }
      
		  string renderingPath = "undef";
		  RenderingPath rpc = Camera.main.actualRenderingPath;
		  switch (rpc) 
      {
			  case RenderingPath.DeferredLighting: renderingPath = "DeferredLighting"; break;
			  case RenderingPath.Forward: renderingPath = "Forward"; break;
			  case RenderingPath.VertexLit: renderingPath = "VertexLit"; break;
			  case RenderingPath.UsePlayerSettings: renderingPath = "UsePlayerSettings"; break;			
			  default: renderingPath = "I don't know!"; break;
		  }
			GUI.Label(new Rect(10, 40, 500, 20), renderingPath);
			
			// depthTextureMode is a flags value, so a mix such as Depth with DepthNormals falls
			// through to the last label.
			if(Camera.main.depthTextureMode == DepthTextureMode.None) {
        GUI.Label(new Rect(10, 70, 500, 20), "depthTextureMode = No depth"); 
			}
			else if(Camera.main.depthTextureMode == DepthTextureMode.Depth) {
        GUI.Label(new Rect(10, 70, 500, 20), "depthTextureMode = Depth");
      }
			else if(Camera.main.depthTextureMode == DepthTextureMode.DepthNormals) {
        GUI.Label(new Rect(10, 70, 500, 20), "depthTextureMode = Depth Normals");
      }
      else {
        GUI.Label(new Rect(10, 70, 500, 20), "depthTextureMode = (Combination!!)");        
      }
			
			Light[] scripts = GameObject.FindObjectsOfType(typeof(Light)) as Light[];
			int total = scripts.Length;
			int enabled = 0;
			int shadowEnabled = 0;
			// Shadow casters are counted only among enabled lights.
			foreach (Light l in scripts) {
			 if(l.enabled) {
			   enabled++;
			   if (l.shadows != LightShadows.None) {
			     shadowEnabled++;
			   }
			 }
			}
			
      string lights = "Lights: " + enabled + " / " + total;
      GUI.Label(new Rect(10, 100, 500, 20), lights);
   
			string shadows = "Shadows: " + shadowEnabled;
      GUI.Label(new Rect(10, 115, 500, 20), shadows);
      
			Camera c = Camera.main;
			if(c != null) {
			string hdrStr = (c.hdr) ? "hdr" : "low fi";
      GUI.Label(new Rect(10, 130, 500, 20), hdrStr);
      }
  }
}
