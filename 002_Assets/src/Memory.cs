/*
 * Debug window that shows memory figures, driven by a host that calls Update and OnGUI each frame
 * and keeps the enable flag itself. Update flips that flag on keypad minus and returns it. The
 * overview page shows Mono and Profiler heap sizes and a count and total size for each of five
 * asset types, measuring one type per window render so the figures refresh in turns. The textures
 * page lists every texture, largest first, captured when the page is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

class Memory
{
    /// <summary>
    /// Holds the last measured count and total runtime size of one asset type, both zero until
    /// first measured.
    /// </summary>
    private class AssetInfo
    {
        public Type type;
        public int count;
        public uint size;

        public AssetInfo(Type assetType)
        {
            this.type = assetType;
            this.count = 0;
            this.size = 0;
        }
    }

    private class DetailedAssetInfo
    {
        public DetailedAssetInfo(string name, uint size)
        {
            this.Name = name;
            this.Size = size;
        }

        public string Name { get; private set; }

        public uint Size { get; private set; }
    }

    const uint KB = 1024;
    const uint MB = 1024 * 1024;

    private List<DetailedAssetInfo> detailedAssetInfo;

    /// <summary>
    /// Cycled through by assetIndex, one entry per WindowRender call, so each entry can lag behind
    /// by a few calls.
    /// </summary>
    private AssetInfo[] assetDetails = new AssetInfo[] {
            new AssetInfo(typeof(Texture)),
            new AssetInfo(typeof(Mesh)),
            new AssetInfo(typeof(AnimationClip)),
            new AssetInfo(typeof(AudioClip)),
            new AssetInfo(typeof(AssetBundle))
        };
    private string[] pageNames = new string[] { "Overview", "Textures" };

    private int currentPage = 0;
    private int assetIndex = 0;

    /// <summary>
    /// Starts in the top-right corner at 256 by 256.
    /// </summary>
    private Rect windowRect = new Rect(Screen.width - 256, 10, 256, 256);
    private Vector2 scrollPosition = Vector2.zero;

    /// <summary>
    /// Keypad minus without LeftShift flips the flag; the caller must store the returned value for
    /// the toggle to stick.
    /// </summary>
    public bool Update(bool enable)
    {
        if (!Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            enable = !enable;
        }
        return enable;
    }

    public void OnGUI(bool enable)
    {
        if (enable)
        {
            windowRect = GUILayout.Window(0, windowRect, WindowRender, "Memory");

            // Clamping keeps at least half the window on screen; for a width of 256, x stays
            // between -128 and Screen.width - 128.
            windowRect.x = Mathf.Max(windowRect.x, -windowRect.width / 2);
            windowRect.x = Mathf.Min(windowRect.x, Screen.width - windowRect.width / 2);
            windowRect.y = Mathf.Max(windowRect.y, -windowRect.height / 2);
            windowRect.y = Mathf.Min(windowRect.y, Screen.height - windowRect.height / 2);
        }
    }

    private void WindowRender(int windowID)
    {
        // Switching to page 1 takes a new texture snapshot, while staying on that page does not
        // refresh it.
        int page = GUILayout.SelectionGrid(currentPage, pageNames, pageNames.Length);
        if (currentPage != page)
        {
            switch (page)
            {
                case 1:
                    detailedAssetInfo = GetTextureInfo();
                    break;
            }
            currentPage = page;
        }

        switch (currentPage)
        {
            case 0:
                GUILayout.Label("Mono Heap: " + FormatSizeString(Profiler.GetMonoHeapSize()));
                GUILayout.Label("Mono Used: " + FormatSizeString(Profiler.GetMonoUsedSize()));
                GUILayout.Label("Used Heap: " + FormatSizeString(Profiler.usedHeapSize));

                GUILayout.FlexibleSpace();

                GUILayout.Label("VisualEffect: " + RegistrySingleton<VisualEffectManager>.instance.Count);

                if (this.assetDetails.Length > 0)
                {
                    foreach (var asset in this.assetDetails)
                    {
                        // The pattern keeps the text after the last dot, so "UnityEngine.Texture"
                        // shows as "Texture".
                        string name = Regex.Match(asset.type.ToString(), "[^.]*$").Value;
                        GUILayout.Label(name + ": " + asset.count + " / " + FormatSizeString(asset.size));
                    }

                    UnityEngine.Object[] resources = Resources.FindObjectsOfTypeAll(this.assetDetails[this.assetIndex].type);

                    this.assetDetails[this.assetIndex].count = resources.Length;

                    uint size = 0;
                    foreach (var resource in resources)
                    {
                        // Sizes are summed in a uint.
                        size += (uint)Profiler.GetRuntimeMemorySize(resource);
                    }
                    this.assetDetails[this.assetIndex].size = size;

                    this.assetIndex++;
                    if (this.assetIndex >= this.assetDetails.Length)
                    {
                        this.assetIndex = 0;
                    }
                }
                break;
            case 1:
                scrollPosition = GUILayout.BeginScrollView(scrollPosition);
                for (int i = 0; i < this.detailedAssetInfo.Count; i++)
                {
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label(this.detailedAssetInfo[i].Name);
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(FormatSizeString(this.detailedAssetInfo[i].Size), GUILayout.MinWidth(64));
                    }
                    GUILayout.EndHorizontal();
                }
                GUILayout.EndScrollView();
                break;
        }

        GUI.DragWindow();
    }

    private List<DetailedAssetInfo> GetTextureInfo()
    {
        List<DetailedAssetInfo> list = new List<DetailedAssetInfo>();

        UnityEngine.Object[] resources = Resources.FindObjectsOfTypeAll(typeof(Texture));
        for (int i = 0; i < resources.Length; i++)
        {
            Texture t = resources[i] as Texture;
            var info = new DetailedAssetInfo(t.name, (uint)Profiler.GetRuntimeMemorySize(t));

            list.Add(info);
        }

        // Sorting by Size descending puts the largest textures first.
        return list.OrderByDescending(a => a.Size).ToList();
    }

    /// <summary>
    /// Below 1024 the size shows as bytes, below 1024 × 1024 as kB with two decimals, and above
    /// that as MB; 1536 becomes "1.50 kB".
    /// </summary>
    private string FormatSizeString(uint size)
    {
        if (size < KB)
        {
            return size.ToString() + " bytes";
        }
        if (size < MB)
        {
            return ((float)size / (float)KB).ToString("0.00") + " kB";
        }

        float mbSize = (float)size / (float)MB;
        return mbSize.ToString("0.00") + " MB";
    }
}
