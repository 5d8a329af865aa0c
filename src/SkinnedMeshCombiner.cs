/*
 * Merges every active child SkinnedMeshRenderer that has no Cloth component into one skinned mesh
 * on this object, so the character draws through one renderer with one submesh per distinct
 * material. Combine runs once, either from Awake when autoCombine is set or from a caller. A first
 * pass sizes the buffers. A second pass copies each part's vertices, weights and triangles, merges
 * bones by name and destroys the part's GameObject. The result goes into a Mesh owned by this
 * component, which OnDestroy releases.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Combines all skinned & materials mesh in one for a better performance
/// </summary>
public class SkinnedMeshCombiner : MonoBehaviour {

    #region members
    
    //-------------------------------------------------------------------------------------------------------------------- PUBLIC
    public const string SKIN_MESH_NAME = "Skin";
    /// <summary>
    /// When true, Awake combines at once; when false, a caller must call Combine itself, once.
    /// </summary>
    public bool autoCombine = true;
    public bool useLightProbes = true;

    //-------------------------------------------------------------------------------------------------------------------- PRIVATE
    private Mesh tempMesh;
    /// <summary>
    /// Set at the start of Combine before any work, so later calls return at once, even if a first
    /// call stopped partway.
    /// </summary>
    private bool alreadyCombined;
    private const int GLADIATORS_MAX_BONE_NUMBER = 90;

    #endregion //--------------------------------------------------------------------------------------------------------
    

    //--------------------------------------------------------------------------------------------------------------------
    #region Unity methods

    void Awake()
    {
        if (autoCombine)
        {
            Combine();
        }
    }

    void OnDestroy()
    {
        // The combined mesh is created at runtime by Combine and is not released with the
        // component, so it is destroyed here.
        Destroy(tempMesh);
    }
    #endregion Unity methods
    #region public methods

    /// <summary>
    /// Combines all available SkinnedMeshRenderers and remove all unused. If a prefab is used, after that opperation it is neccecary to call this only once, after the prefab si instantiate. The combination can not be undone later.
    /// </summary>
    public void Combine(bool _deleteHairAndBear = false)
    {
        if (alreadyCombined) return;

        alreadyCombined = true;

        List<SkinnedMeshRenderer> skinnedMRRight = new List<SkinnedMeshRenderer>();
        // GetComponentsInChildren also returns a renderer on this GameObject itself, so one
        // already here is combined along with the children.
        skinnedMRRight.AddRange(GetComponentsInChildren<SkinnedMeshRenderer>());

        int numberOfVertices = 0;
        int numberOfBones = 0;
        int numberOfMeshes = 0;

        for (int i = 0; i < skinnedMRRight.Count; i++)
        {
            if (skinnedMRRight[i].GetComponent<Cloth>() != null)
            {
                // Cloth renderers are dropped from the list, and i steps back so the element
                // shifted into slot i is not skipped.
                skinnedMRRight.RemoveAt(i);
                i--;
                continue;
            }

            if (skinnedMRRight[i] == null || skinnedMRRight[i].sharedMesh == null) continue;

            // These totals size every per-vertex array below, and the second pass fills those
            // arrays in the same part order.
            numberOfVertices += skinnedMRRight[i].sharedMesh.vertexCount;
            // Bone counts are summed, giving an upper bound on the distinct bone names across parts.
            numberOfBones += skinnedMRRight[i].bones.Length;

            Mesh mesh = skinnedMRRight[i].sharedMesh;

            if (mesh != null)
            {
                numberOfMeshes += mesh.subMeshCount;
            }
        }

        // Extra slots beyond the summed bone counts, which already cover every distinct bone name.
        numberOfBones += 5; //In case of any Troll which has bones from 2 Gladiators

        BoneWeight[] boneWeights = new BoneWeight[numberOfVertices];
        Vector3[] vertices = new Vector3[numberOfVertices];
        Vector2[] uvs1 = new Vector2[numberOfVertices];
        Vector2[] uvs2 = new Vector2[numberOfVertices];
        Vector3[] normals = new Vector3[numberOfVertices];
        Vector4[] tangents = new Vector4[numberOfVertices];

        // Slots past the last bone actually added stay null, and the whole array, nulls included,
        // becomes the renderer's bone list.
        Transform[] meshesBones = new Transform[numberOfBones];
        string[] boneNames = new string[numberOfBones];
        List<Matrix4x4> bindPoses = new List<Matrix4x4>();
        List<List<int>> triangles = new List<List<int>>();

        bindPoses.Capacity = numberOfBones;

        // lastBone and currentIndex grow together, so the index stored for a bone name is also its
        // slot in meshesBones and its position in bindPoses.
        int lastBone = 0;
        int combinedVertices = 0;
        int combinedBones = 0;
        int combinedMaterials = 0;
        Dictionary<Material, int> materialsDictionary = new Dictionary<Material, int>();

        Dictionary<string, int> boneNameIndex = new Dictionary<string, int>();
        int currentIndex = 0;
        // Counts the vertices from earlier parts; it is added to each part's triangle indices so
        // they point into the combined arrays.
        int trianglesVertexOffset = 0;

        for (int renderIndex = 0; renderIndex < skinnedMRRight.Count; renderIndex++)
        {
            SkinnedMeshRenderer smr = skinnedMRRight[renderIndex];
            Mesh sharedMesh = smr.sharedMesh;

            if (sharedMesh == null) continue;

            BoneWeight[] smrBoneWeights = sharedMesh.boneWeights;

            Transform[] smrBones = smr.bones;
            string[] bonesNames = new string[smrBones.Length];

            for (int i = 0; i < bonesNames.Length; i++)
            {
                bonesNames[i] = smrBones[i].name;
            }

            for (int bindPoseIndex = 0; bindPoseIndex < smrBones.Length; bindPoseIndex++)
            {
                bool isAlreadyAdded = true;

                // Linear search by name over the bones gathered so far; parts sharing a skeleton
                // add each bone once, and the first part's Transform is kept.
                for (int boneIndex = 0; boneIndex < meshesBones.Length; boneIndex++)
                {
                    if (meshesBones[boneIndex] != null && string.Equals(boneNames[boneIndex], bonesNames[bindPoseIndex]))
                    {
                        isAlreadyAdded = false;
                        break;
                    }
                }

                // The flag stays true only when no earlier bone has this name, and only then is
                // the bone appended.
                if (isAlreadyAdded)
                {
                    meshesBones[lastBone] = smrBones[bindPoseIndex];
                    boneNames[lastBone] = smrBones[bindPoseIndex].name;

                    lastBone++;

                    // This Add cannot collide, because the search above rejects any name already
                    // in boneNames, which this dictionary mirrors.
                    boneNameIndex.Add(smrBones[bindPoseIndex].name, currentIndex);

                    // Maps this part's mesh space into the bone's space as both stand now, so the
                    // part's vertices, copied untransformed below, keep their place in the current
                    // pose.
                    bindPoses.Add(smrBones[bindPoseIndex].worldToLocalMatrix * smr.localToWorldMatrix);

                    currentIndex++;
                }
            }

            // Source bone indices at or above this count are left as they are instead of being
            // looked up.
            int numorBones = bonesNames.Length;

            BoneWeight oldBoneWeight = new BoneWeight();
            int index0 = 0;
            int index1 = 0;

            for (int boneIndex = 0, boneCount = smrBoneWeights.Length; boneIndex < boneCount; boneIndex++)
            {
                oldBoneWeight = smrBoneWeights[boneIndex];

                index0 = oldBoneWeight.boneIndex0;
                index1 = oldBoneWeight.boneIndex1;

                // All four influences are remapped to the combined bone list.
                if (index0 < numorBones)
                {
                    // Remapped by name: if this part's bones are [Hips, Arm] and Arm landed at
                    // combined index 7, a weight on source index 1 becomes 7.
                    oldBoneWeight.boneIndex0 = boneNameIndex[bonesNames[index0]];
                }

                if (index1 < numorBones)
                {
                    oldBoneWeight.boneIndex1 = boneNameIndex[bonesNames[index1]];
                }

                if (oldBoneWeight.boneIndex2 < numorBones)
                {
                    oldBoneWeight.boneIndex2 = boneNameIndex[bonesNames[oldBoneWeight.boneIndex2]];
                }

                if (oldBoneWeight.boneIndex3 < numorBones)
                {
                    oldBoneWeight.boneIndex3 = boneNameIndex[bonesNames[oldBoneWeight.boneIndex3]];
                }

                // combinedBones counts copied weights, not bones, so with one weight per vertex it
                // matches the vertex slot that combinedVertices fills for the same part.
                boneWeights[combinedBones] = oldBoneWeight;
                combinedBones++;
            }

            if (_deleteHairAndBear)
            {
                // Called after the weights are copied; Destroy takes effect only at the end of the
                // frame, and this part's triangles and vertices are still copied below.
                CleanNotUsedBones(smr);
            }

            int subMeshTriangles;
            int vertexOffset;
            int t;

            Material[] smrMaterials = smr.sharedMaterials;
            List<int[]> subMeshTriangleLists = new List<int[]>();

            // Submeshes that have no matching material slot are not copied.
            for (int subMesh = 0; subMesh < sharedMesh.subMeshCount && subMesh < smrMaterials.Length; subMesh++)
            {
                int[] meshTriangles = sharedMesh.GetTriangles(subMesh);

                for (subMeshTriangles = 0; subMeshTriangles < meshTriangles.Length; subMeshTriangles++)
                {
                    // Example: after a first part of 500 vertices, index 0 of the second part
                    // becomes 500.
                    meshTriangles[subMeshTriangles] += trianglesVertexOffset;
                }

                subMeshTriangleLists.Add(meshTriangles);
            }

            // Advances by the whole mesh's vertex count, the same number of vertices the loop
            // below copies.
            trianglesVertexOffset += sharedMesh.vertexCount;

            Vector3[] sourceVertices = sharedMesh.vertices;
            Vector2[] sourceUV1 = sharedMesh.uv;
            Vector2[] sourceUV2 = sharedMesh.uv2;

            if (sourceUV2.Length == 0)
            {
                // Parts without a second UV set reuse the first, so the combined uv2 array has a
                // value for every vertex.
                sourceUV2 = sourceUV1;
            }

            Vector3[] sourceNormals = sharedMesh.normals;
            Vector4[] sourceTangents = sharedMesh.tangents;

            for (t = 0, vertexOffset = sourceVertices.Length; t < vertexOffset; t++)
            {
                vertices[combinedVertices] = sourceVertices[t];
                uvs1[combinedVertices] = sourceUV1[t];
                uvs2[combinedVertices] = sourceUV2[t];
                // Missing normals or tangents are filled with zero vectors, which keeps every
                // array the same length.
                normals[combinedVertices] = sourceNormals.Length > 0 ? sourceNormals[t] : Vector3.zero;
                tangents[combinedVertices] = sourceTangents.Length > 0 ? sourceTangents[t] : Vector4.zero;

                combinedVertices++;
            }

            for (int subMesh = 0; subMesh < subMeshTriangleLists.Count; subMesh++)
            {
                Material subMaterial = smrMaterials[subMesh];

                // Keyed by Material reference, so submeshes from different parts that use the same
                // material merge into one combined submesh, numbered in first-seen order: parts
                // using A,B and B,C give the three submeshes A,B,C.
                if (!materialsDictionary.ContainsKey(subMaterial))
                {
                    materialsDictionary.Add(subMaterial, combinedMaterials);
                    combinedMaterials++;
                    // Create a new triangle list for the new combined mesh
                    triangles.Add(new List<int>());
                }

                // Combine the indices for every submesh
                int materialIndex = materialsDictionary[subMaterial];

                List<int> tr = triangles[materialIndex];

                tr.AddRange(subMeshTriangleLists[subMesh]);
            }

            // Destroy the GameObject of the SkinnedMeshRenderer, because after combining we will not use it anymore, only the combined mesh.
            if (smr.gameObject != gameObject)
            {
                // DestroyImmediate removes the part at once rather than at frame end; this
                // object's own renderer is kept because it is reused as the target below.
                DestroyImmediate(smr.gameObject);
            }
        }

        // Reuses this object's own renderer if there is one; otherwise a child named
        // SKIN_MESH_NAME at the local origin holds the result.
        var skin = GetComponent<SkinnedMeshRenderer>();

        if (skin == null)
        {
            var go = new GameObject(SKIN_MESH_NAME);

            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            skin = go.AddComponent<SkinnedMeshRenderer>();
        }

        if (tempMesh == null)
        {
            tempMesh = new Mesh();
        }

        tempMesh.name = "Combined Mesh <SkinnedMeshCombiner>";

        skin.sharedMaterials = new Material[materialsDictionary.Count];

        var materials = new Material[materialsDictionary.Count];

        // Inverts the dictionary so that material i lines up with combined submesh i.
        foreach (KeyValuePair<Material, int> kvp in materialsDictionary)
        {
            materials[kvp.Value] = kvp.Key;
        }

        skin.sharedMaterials = materials;

        // Vertices and subMeshCount must be set before SetTriangles, which checks indices against
        // the vertex count and needs the submesh slot to exist.
        tempMesh.vertices = vertices;
        tempMesh.subMeshCount = triangles.Count;

        for (int i = 0; i < triangles.Count; i++)
        {
            tempMesh.SetTriangles(triangles[i].ToArray(), i);
        }

        tempMesh.uv = uvs1;
        tempMesh.uv2 = uvs2;
        tempMesh.normals = normals;
        tempMesh.tangents = tangents;
        tempMesh.boneWeights = boneWeights;
        skin.bones = meshesBones;

        tempMesh.bindposes = bindPoses.ToArray();

        // Bounds cover the vertices in the pose they were copied from; this must run before
        // UploadMeshData(true), which frees the CPU-side copy and leaves the mesh unreadable from
        // script.
        tempMesh.RecalculateBounds();

        //seems to shift the Gladiator's position (but not always, not for CPU)
        tempMesh.UploadMeshData(true); 
        
        skin.sharedMesh = tempMesh;

        skin.lightProbeUsage = LightProbeUsage.BlendProbes;
        // updateWhenOffscreen makes Unity recompute bounds from the animated pose each frame, so
        // culling follows the animation rather than the static bounds computed above.
        skin.updateWhenOffscreen = true;
        skin.reflectionProbeUsage = ReflectionProbeUsage.Simple;
    }

    /// <summary>
    /// Destroys the hair, beard and eyebrow parts together with their root bones
    /// </summary>
    private void CleanNotUsedBones(SkinnedMeshRenderer _renderer)
    {
        // Matches substrings of the renderer's name; the renderer needs both a parent and a root
        // bone, and both GameObjects are removed at the end of the frame.
        if (_renderer.name.Contains("Beard") || _renderer.name.Contains("Hair") ||
            _renderer.name.Contains("Eyebro"))
        {
            Destroy(_renderer.transform.parent.gameObject);
            Destroy(_renderer.rootBone.gameObject);
        }
    }

    #endregion public methods
}
