/*
 * Swaps a Renderer's whole material set through a configured sequence when an AnimatorAlerter
 * sends alerts. Initialize must run first: it stores the renderer and registers this object as an
 * observer, and OnDestroy removes that registration. A message containing "Advance texture" moves
 * to the next entry and wraps at the end. A message containing "Damage animation finished"
 * restores the materials the renderer had before the first step.
 */
using System;
using System.Collections.Generic;
using core;
using UnityEngine;

namespace shared
{
public class TextureChangeAnimator : MonoBehaviour, IObserver
{
    private Renderer targetRenderer;
    private AnimatorAlerter myAlerter;

    [Tooltip("In order, the materials to cycle, and within each entry materials to correspond to all materials in the target Renderer. Leave any array as null to replace with preexisting materials on the target. The 0th entry will be entered on the first event received.")]
    [SerializeField] private List<MaterialArray> materialsToCycle = new List<MaterialArray>();

    /// <summary>
    /// A value of -1 means no step has happened yet. The first CycleMaterials call uses it to
    /// capture baseMaterials and fill in empty entries.
    /// </summary>
    private int currentMaterialIndex = -1;
    private Material[] baseMaterials;

    public void Initialize(Renderer targetRenderer, AnimatorAlerter myAlerter)
    {
        // An empty list gets a single null entry. CycleMaterials later replaces that entry with
        // the renderer's own materials, so each step reapplies them.
        if (materialsToCycle.Count == 0)
        {
            core.Logger.Warning("TextureChangeAnimator has no materials specified! Adding that of the targetRenderer by default...");

            materialsToCycle = new List<MaterialArray>();
            materialsToCycle.Add(null);
        }

        this.targetRenderer = targetRenderer;
        this.myAlerter = myAlerter;
        this.myAlerter.AddObserver(this);
    }

    public void OnDestroy()
    {
        myAlerter.RemoveObserver(this);
    }

    /// <summary>
    /// Requires at least three entries, with entries 0 and 2 holding arrays of length two or more.
    /// Slot 1 of each of those arrays is overwritten with eyeMat.
    /// </summary>
    public void InsertPlayerSkeletonEyes(Material eyeMat)
    {
        var mats0 = materialsToCycle[0].array;
        mats0[1] = eyeMat;
        materialsToCycle[0].array = mats0;

        var mats1 = materialsToCycle[2].array;
        mats1[1] = eyeMat;
        materialsToCycle[2].array = mats1;
    }

    public void Alert(IObservable observee, string additionalInfo)
    {
        // Both checks are substring tests on the same message. A message matching both first
        // cycles and then restores the base materials.
        if (additionalInfo.Contains("Advance texture"))
        {
            CycleMaterials();
        }

        if (additionalInfo.Contains("Damage animation finished"))
        {
            targetRenderer.materials = baseMaterials;
        }
    }

    public void CycleMaterials()
    {
        if (currentMaterialIndex == -1)
        {
            baseMaterials = targetRenderer.materials;

            for (int i = 0; i < materialsToCycle.Count; i++)
            {
                if (materialsToCycle[i] == null || materialsToCycle[i].array == null || materialsToCycle[i].array.Length == 0)
                {
                    materialsToCycle[i] = new MaterialArray();
                    materialsToCycle[i].array = baseMaterials;
                }
            }
        }

        // Wraps at the end of the list. With three entries the index goes -1, 0, 1, 2, 0.
        currentMaterialIndex = currentMaterialIndex + 1 >= materialsToCycle.Count ? 0 : currentMaterialIndex + 1;
        targetRenderer.materials = materialsToCycle[currentMaterialIndex].array;
    }

    [Serializable]
    public class MaterialArray
    {
        public Material[] array;
    }
}
}
