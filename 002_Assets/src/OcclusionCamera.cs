using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Logging;

[RequireComponent(typeof(Camera))]
public class OcclusionCamera : MonoBehaviour 
{
    //used to check which instance we are for enabling/disabling rendering
    static int instanceCount = 0;
    public int instanceIndex = 0;

    //for debugging
    public int debugNumSections = 0;
    public string debugSectionName;
    public int debugSectionCellIdx = -1;
    public int debugLocalRendered = 0;
    public int debugRendered = 0;
    public int debugOccluded = 0;
    public int debugError = 0;
    public int debugTotalRenderables = 0;
    public bool disableOcclusion = false;
    public bool checkRenderlistValidity = false;
    
    //vars used to track what we are rendering
    int numCellsToRender = 0;
    OcclusionDataCell[] cellsToRender;
    OcclusionDataCell[] newCellsToRender;
    OcclusionDataSection[] newSectionsToRender;

    OcclusionDataSection[] sections = null;
    Dictionary<GameObject, OcclusionRenderableReference> allKnownOccludees = null;
    
    Dictionary<GameObject, OcclusionRenderableReference>    renderedForThisCam;
    Dictionary<GameObject, OcclusionRenderableReference>    renderedThisCamNew;

	// Use this for initialization
	void Start () 
    {
        if (!Application.isPlaying)
        {
            return;
        }

        FindOcclusionDataSections();
        cellsToRender               = new OcclusionDataCell[sections.Length];
        newCellsToRender            = new OcclusionDataCell[sections.Length];
        newSectionsToRender         = new OcclusionDataSection[sections.Length];

        renderedForThisCam          = new Dictionary<GameObject, OcclusionRenderableReference>();
        renderedThisCamNew          = new Dictionary<GameObject, OcclusionRenderableReference>();


        FindAllKnowOccludees();     //this just finds all unique gameobjects in all the sections and hopefully means we don't duplicate all our renders

        // The primary camera starts with every renderer enabled and counted once.
        if (instanceIndex == 0)
        {
            //primary camera, everything is rendered on primary camera
            foreach (OcclusionRenderableReference a in allKnownOccludees.Values)
            {
                a.renderCount = 1;
                a.RendererEnabled = true;
                renderedForThisCam.Add(a.external, a);
            }
            numCellsToRender = 0;
        }
        else
        {
            // -1 never equals a real cell count, so the first OnPreRender always rebuilds this
            // camera's list.
            numCellsToRender = -1;
        }

        debugTotalRenderables = allKnownOccludees.Count;
    }

    void OnDisable()
    {
        instanceCount--;
    }

    void OnEnable()
    {
        // The index is assigned on enable, so after cameras are disabled and re-enabled two
        // cameras can share an index.
        instanceIndex = instanceCount;
        instanceCount++;
    }

    void OnDestroy()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        //reset all renderers so they are on
        if (renderedForThisCam != null)
        {
            // renderCount is how many cameras currently want an object; it is only hidden when no
            // camera wants it, and the last camera to go away turns everything back on.
            foreach (OcclusionRenderableReference a in renderedForThisCam.Values)
            {
                if (a != null)
                {
                    a.renderCount--;
                    if (a.renderCount == 0)
                    {
                        a.RendererEnabled = instanceCount == 0;
                    }
                }
            }
            renderedForThisCam.Clear();
        }

        if (instanceCount == 0 && allKnownOccludees != null)
        {
            foreach (OcclusionRenderableReference a in allKnownOccludees.Values)
            {
                if (a != null)
                {
                    a.RendererEnabled = true;
                }
            }
        }
    }

    static bool cleanupAnyObviousIssues_pass1 = false;

    /// <summary>
    /// Re-counts the camera instances and marks every known renderer as rendered by this camera.
    /// </summary>
    public void OnRaceCleanup()
    {
        // The first call after a frame resets the count to 1, and later calls in the same frame
        // count up; OnPreRender clears the flag.
        if (!cleanupAnyObviousIssues_pass1)
        {
            cleanupAnyObviousIssues_pass1 = true;
            instanceCount = 1;
        }
        else
        {
            instanceCount++;
        }

        renderedForThisCam.Clear();

        //primary camera, everything is rendered on primary camera
        foreach (OcclusionRenderableReference a in allKnownOccludees.Values)
        {
            a.RendererEnabled = true;
            // Every renderer is counted once for each camera that ran this cleanup.
            a.renderCount = instanceCount;
            renderedForThisCam.Add(a.external, a);
        }
        numCellsToRender = 0;
    }

    void FindOcclusionDataSections()
    {
        sections = (OcclusionDataSection[])FindObjectsOfType(typeof(OcclusionDataSection));
    }

    //also checks for null entries
    void FindAllKnowOccludees()
    {
        allKnownOccludees = new Dictionary<GameObject, OcclusionRenderableReference>();
        foreach (OcclusionDataSection section in sections)
        {
            if (section.occludees != null)  
            {
                foreach (OcclusionRenderableReference orr in section.externalReferences)
                {
                    if ((orr.external != null) && (!allKnownOccludees.ContainsKey(orr.external)))
                    {
                        // The same GameObject can appear in several sections; only its first
                        // reference is kept, so counts stay per object.
                        allKnownOccludees.Add(orr.external, orr);    //may have renderable, and it's children twice
                    }
                }
            }
        }
    }

    void OnPreRender()
    {
        if (sections != null)
        {
            if (cleanupAnyObviousIssues_pass1)
            {
                cleanupAnyObviousIssues_pass1 = false;
            }

            //for debugging
            debugNumSections        = 0;
            debugSectionName        = string.Empty;
            debugSectionCellIdx     = -1;

            //for each section it turns out our camera is in, and has valid occclusion data, fill in the newCellsToRender and newSectionsToRender
            int newNumCells = 0;
            if (!disableOcclusion)
            {
                foreach (OcclusionDataSection section in sections)
                {
                   
                    if (section.occludees != null)   //section has occludes set has been prepared
                    {
                        // A camera can be inside several sections at once; each contributes one
                        // cell.
                        OcclusionDataCell newCell = section.GetCameraCell(transform.position);
                        if (newCell != null)    //our camera is in this section, we can use the occlusion data for render pruning
                        {
                            newSectionsToRender[newNumCells] = section;
                            newCellsToRender[newNumCells++] = newCell;
                        }
                    }
                }
            }

            //have we changed cells ? determine this by checking both lists are the same, then if not update with new lists
            bool cellsSame = true;
            if (newNumCells != numCellsToRender)
            {
                cellsSame = false;
            }

            // Copies the new cells into cellsToRender while comparing them, so the next frame
            // compares against this frame.
            for (int i = 0; i < newNumCells; i++)
            {
                if (i >= numCellsToRender)  //new num large than old
                {
                    cellsSame = false;
                }
                else if (newCellsToRender[i] != cellsToRender[i])
                {
                    cellsSame = false;
                }
                cellsToRender[i] = newCellsToRender[i];
            }
            numCellsToRender = newNumCells;

            if (cellsSame)
            {
                // If the cells are unchanged, the visible set is unchanged, so the renderers stay
                // as they are.
                return; //nothing changes from last render
            }

            if (numCellsToRender > 0)
            {
                //use the occlusion data to remove occluded data from our renderlist

                //clear new list
                renderedThisCamNew.Clear();
                

                //fill in all the unique occludee the new list
                for (int i = 0; i < newNumCells; i++)
                {

                    OcclusionDataCell cell = newCellsToRender[i];
                    OcclusionDataSection section = newSectionsToRender[i];

                    foreach (int renderIdx in cell.visable)
                    {
                        OcclusionRenderableReference r = section.externalReferences[renderIdx];
                        if (r != null)
                        {
                            if ((r.external != null) && (!renderedThisCamNew.ContainsKey(r.external)))
                            {
                                renderedThisCamNew.Add(r.external, allKnownOccludees[r.external]);
                            }
                        }
                    }
                }

                //enable renderers that are new to this camera
                foreach (OcclusionRenderableReference orr in renderedThisCamNew.Values)
                {
                    // Only objects this camera did not already hold are counted, so each camera
                    // adds at most 1 per object.
                    if (!renderedForThisCam.ContainsKey(orr.external))
                    {
                        if (orr.renderCount == 0)
                        {
                            orr.RendererEnabled = true;
                        }

                        orr.renderCount++;
                    }
                }

                //check old list for entries no longer rendered
                foreach (OcclusionRenderableReference orr in renderedForThisCam.Values)
                {
                    // Objects this camera drops release their count and are hidden only when no
                    // other camera still holds them.
                    if (!renderedThisCamNew.ContainsKey(orr.external))
                    {
                        orr.renderCount--;
                        if (orr.renderCount == 0)
                        {
                            orr.RendererEnabled = false;
                        }
                    }
                }

                
                //swap list
                Dictionary<GameObject, OcclusionRenderableReference> tmp = renderedForThisCam;
                renderedForThisCam = renderedThisCamNew;
                renderedThisCamNew = tmp;
            }
            else
            {
                //otherwise render everything known in the prepared sections
                foreach (OcclusionDataSection section in sections)
                {
                    if (section.occludees != null)   //section has has been prepared
                    {
                        // With no usable cell, every known occludee is shown; the loop runs once
                        // per prepared section, but the ContainsKey check counts each object only
                        // once.
                        foreach (OcclusionRenderableReference r in allKnownOccludees.Values)
                        {
                            if (!renderedForThisCam.ContainsKey(r.external))
                            {
                                renderedForThisCam.Add(r.external, r);
                                if (r.renderCount == 0)
                                {
                                    r.RendererEnabled = true;
                                }
                                r.renderCount++;

                            }
                        }
                    }
                }
            }

        }
    }

	IEnumerator OnPostRender()
    {
        // As an IEnumerator, Unity runs this as a coroutine that only waits for the end of the
        // frame.
        yield return new WaitForEndOfFrame();
    }
}
