/*
 * Swaps materials on a set of renderers between up to three default/swap pairs, matching slots by
 * material name rather than by reference. SetState(true) turns default materials into their swap
 * partners; SetState(false) turns swap materials back into their defaults. Each replacement reads
 * the renderer's sharedMaterials array, edits one entry and assigns the whole array back.
 */
using UnityEngine;

[System.Serializable]
public class CityMaterialSwapGroup
{
    public Material defaultMaterial;        //default material1.
    public Material defaultMaterial2;       //default material2.
    public Material defaultMaterial3;       //default material3.
    public Material swapMaterial;           //material that will be use as replace.
    public Material swapMaterial2;          //material that will be use as replace.
    public Material swapMaterial3;          //material that will be use as replace.
    public Renderer[] targets;             // target where to replace the materials.
    private bool state;

    public void SetState(bool _state)
    {
        state = _state;

        // targets must itself be non-null; null entries inside it are skipped.
        for (int i = 0; i < targets.Length; i++)
        {
            if (targets[i] != null)
            {
                for (int j = 0; j < targets[i].sharedMaterials.Length; j++)
                {
                    // Empty slots are skipped. If a swap material is left unassigned, swapping
                    // writes null into the slot, and the reverse pass then skips that slot, so it
                    // cannot be restored.
                    if (targets[i].sharedMaterials[j] == null)
                        continue;
                    if (state)
                    {
                        // Matching is by name, so any material whose name equals defaultMaterial's
                        // is replaced, even a different asset. The else chain means a slot is
                        // swapped by at most one pair, and the first matching pair wins.
                        if ((defaultMaterial != null) && (targets[i].sharedMaterials[j].name == defaultMaterial.name))
                        {
                            // sharedMaterials hands back an array copy, so editing it alone
                            // changes nothing; it must be written back to the renderer.
                            Material[] mms = targets[i].sharedMaterials;
                            mms[j] = swapMaterial;
                            targets[i].sharedMaterials = mms;
                        }
                        else
                        {
                            if ((defaultMaterial2 != null) && (targets[i].sharedMaterials[j].name == defaultMaterial2.name))
                            {
                                Material[] mms = targets[i].sharedMaterials;
                                mms[j] = swapMaterial2;
                                targets[i].sharedMaterials = mms;
                            }
                            else
                            {
                                if ((defaultMaterial3 != null) && (targets[i].sharedMaterials[j].name == defaultMaterial3.name))
                                {
                                    Material[] mms = targets[i].sharedMaterials;
                                    mms[j] = swapMaterial3;
                                    targets[i].sharedMaterials = mms;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reverse direction. For example, a slot holding a material named like
                        // swapMaterial2 (and not like swapMaterial) is restored to
                        // defaultMaterial2.
                        if ((swapMaterial != null) && (targets[i].sharedMaterials[j].name == swapMaterial.name))
                        {
                            Material[] mms = targets[i].sharedMaterials;
                            mms[j] = defaultMaterial;
                            targets[i].sharedMaterials = mms;
                        }
                        else
                        {
                            if ((swapMaterial2 != null) && (targets[i].sharedMaterials[j].name == swapMaterial2.name))
                            {
                                Material[] mms = targets[i].sharedMaterials;
                                mms[j] = defaultMaterial2;
                                targets[i].sharedMaterials = mms;
                            }
                            else
                            {
                                if ((swapMaterial3 != null) && (targets[i].sharedMaterials[j].name == swapMaterial3.name))
                                {
                                    Material[] mms = targets[i].sharedMaterials;
                                    mms[j] = defaultMaterial3;
                                    targets[i].sharedMaterials = mms;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
