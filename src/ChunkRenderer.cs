/*
 * Holds the voxels assigned to one chunk and turns them into a single mesh with per-vertex colors
 * and a matching collider. RegenerateMeshes looks up neighbours in the owning BloxRenderer's
 * bloxData, not only in this chunk's set, so faces shared with voxels in other chunks are culled
 * as well. It emits a four-vertex quad for each face that has no neighbour and writes back the
 * land-locked flag, and later passes skip land-locked voxels. A rebuild runs when BloxRenderer
 * calls it or on the next Update after needsRegen is set.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Chunk renderer takes certain values and renders and combines them
/// It draws a mesh for only one chunk
/// </summary>
public class ChunkRenderer : MonoBehaviour
{

    /// <summary>
    /// Set by other code to defer a rebuild to the next frame; Update clears it after rebuilding.
    /// </summary>
    public bool needsRegen = false;
    public bool verbose;
    /// <summary>
    /// Voxels owned by this chunk, keyed by position; BloxRenderer passes in the same VoxelData
    /// objects it stores in bloxData.Voxels.
    /// </summary>
    private Dictionary<Vector3int, VoxelData> voxelsData;
    private MeshFilter _meshFilter;
    private MeshCollider _meshCollider;
    public Shader renderShader;
    /// <summary>
    /// Must be set before RegenerateMeshes can draw anything; while it is null the mesh is rebuilt
    /// empty.
    /// </summary>
    public BloxRenderer bloxRenderer;

    private void Awake()
    {
        // Needs a MeshFilter and a MeshCollider on the same object.
        _meshFilter = GetComponent<MeshFilter>();
        _meshCollider = GetComponent(typeof(MeshCollider)) as MeshCollider;
        voxelsData = new Dictionary<Vector3int, VoxelData>();
        // Reading renderer.material gives this chunk its own copy of the material, which OnDestroy
        // destroys.
        renderer.material.shader = renderShader;
    }

    public void Update()
    {
        if (needsRegen)
        {
            RegenerateMeshes();
            needsRegen = false;
        }
    }

    /// <summary>
    /// Adding at an occupied position replaces that voxel; the mesh changes only on the next
    /// RegenerateMeshes.
    /// </summary>
    public void AddVoxel(Vector3int pPos, VoxelData pVoxel)
    {
        voxelsData[pPos] = pVoxel;
    }

    public void RemoveVoxel(Vector3int pPosition)
    {
        voxelsData.Remove(pPosition);
    }

    public void Clear()
    {
        voxelsData.Clear();
    }

    public void OnDestroy()
    {
        // Frees the mesh built by RegenerateMeshes and the material copy made in Awake.
        DestroyImmediate(_meshFilter.sharedMesh, true);
        voxelsData = null;
        Destroy(renderer.material);
    }

    private void AddUvs(ref List<Vector2> uvs)
    {
        uvs.Add(new Vector2(0, 0));
        uvs.Add(new Vector2(1, 0));
        uvs.Add(new Vector2(1, 1));
        uvs.Add(new Vector2(0, 1));
    }

    /// <summary>
    /// Pushes one color for each quad corner, so the color list stays the same length as the vertex
    /// list.
    /// </summary>
    private void AddColors(ref List<Color> colors, Color pColor)
    {
        colors.Add(pColor);
        colors.Add(pColor);
        colors.Add(pColor);
        colors.Add(pColor);
    }

    /// <summary>
    /// Rebuilds the whole chunk mesh from scratch. Each exposed face adds four vertices and two
    /// triangles over them: the first face uses indices 0,1,2 and 0,2,3 and the next uses 4,5,6 and
    /// 4,6,7, because i advances by four per face. With no voxels or no bloxRenderer, the mesh and
    /// the collider end up empty.
    /// </summary>
    public void RegenerateMeshes()
    {
        transform.localScale = new Vector3(1, 1, 1);
        // Clearing first drops the old triangles, so assigning a shorter vertex array below leaves
        // no indices pointing past its end.
        _meshFilter.mesh.Clear();

        List<Vector3> verts = new List<Vector3>();
        List<int> tris = new List<int>();
        List<Color> colors = new List<Color>();

        if (voxelsData.Count > 0 && bloxRenderer != null)
        {

            int i;
            i = 0;
            foreach (VoxelData voxel in voxelsData.Values)
            {
                // Land-locked voxels are skipped, so they reappear only after something sets their
                // flag back to false, such as BloxRenderer.CheckNeighbour.
                if (!voxel.isLandLocked)
                {
                    VoxelData n1, n2, n3, n4, n5, n6;
                    // These lookups search the whole model, so a neighbour in another chunk still
                    // hides the shared face.
                    bloxRenderer.bloxData.Voxels.TryGetValue(voxel.Position + Vector3.left, out n1);
                    bloxRenderer.bloxData.Voxels.TryGetValue(voxel.Position + Vector3.right, out n2);
                    bloxRenderer.bloxData.Voxels.TryGetValue(voxel.Position + Vector3.down, out n3);
                    bloxRenderer.bloxData.Voxels.TryGetValue(voxel.Position + Vector3.up, out n4);
                    bloxRenderer.bloxData.Voxels.TryGetValue(voxel.Position + Vector3.back, out n5);
                    bloxRenderer.bloxData.Voxels.TryGetValue(voxel.Position + Vector3.forward, out n6);

                    // Stays true only when no face is emitted, that is, when all six neighbours
                    // exist.
                    bool status = true;
                    if (n1 == null)
                    {
                        verts.Add(new Vector3(-0.5f, -0.5f, -0.5f) + voxel.Position);
                        verts.Add(new Vector3(-0.5f, -0.5f, 0.5f) + voxel.Position);
                        verts.Add(new Vector3(-0.5f, 0.5f, 0.5f) + voxel.Position);
                        verts.Add(new Vector3(-0.5f, 0.5f, -0.5f) + voxel.Position);
                        AddColors(ref colors, voxel.VoxelStyle.color);
                        tris.Add(i);
                        tris.Add(i + 1);
                        tris.Add(i + 2);
                        tris.Add(i);
                        tris.Add(i + 2);
                        tris.Add(i + 3);
                        i += 4;
                        status = false;
                    }
                    if (n2 == null)
                    {
                        // Opposite faces list their corners in a matching order but use the
                        // reversed winding 0,2,1 and 0,3,2, so their triangles face the other way.
                        verts.Add(new Vector3(0.5f, -0.5f, -0.5f) + voxel.Position);
                        verts.Add(new Vector3(0.5f, -0.5f, 0.5f) + voxel.Position);
                        verts.Add(new Vector3(0.5f, 0.5f, 0.5f) + voxel.Position);
                        verts.Add(new Vector3(0.5f, 0.5f, -0.5f) + voxel.Position);
                        AddColors(ref colors, voxel.VoxelStyle.color);
                        tris.Add(i);
                        tris.Add(i + 2);
                        tris.Add(i + 1);
                        tris.Add(i);
                        tris.Add(i + 3);
                        tris.Add(i + 2);
                        i += 4;
                        status = false;
                    }
                    if (n3 == null)
                    {
                        verts.Add(new Vector3(0.5f, -0.5f, 0.5f) + voxel.Position);
                        verts.Add(new Vector3(-0.5f, -0.5f, 0.5f) + voxel.Position);
                        verts.Add(new Vector3(-0.5f, -0.5f, -0.5f) + voxel.Position);
                        verts.Add(new Vector3(0.5f, -0.5f, -0.5f) + voxel.Position);
                        AddColors(ref colors, voxel.VoxelStyle.color);
                        tris.Add(i);
                        tris.Add(i + 1);
                        tris.Add(i + 2);
                        tris.Add(i);
                        tris.Add(i + 2);
                        tris.Add(i + 3);
                        i += 4;
                        status = false;
                    }
                    if (n4 == null)
                    {
                        verts.Add(new Vector3(0.5f, 0.5f, 0.5f) + voxel.Position);
                        verts.Add(new Vector3(-0.5f, 0.5f, 0.5f) + voxel.Position);
                        verts.Add(new Vector3(-0.5f, 0.5f, -0.5f) + voxel.Position);
                        verts.Add(new Vector3(0.5f, 0.5f, -0.5f) + voxel.Position);
                        AddColors(ref colors, voxel.VoxelStyle.color);
                        tris.Add(i);
                        tris.Add(i + 2);
                        tris.Add(i + 1);
                        tris.Add(i);
                        tris.Add(i + 3);
                        tris.Add(i + 2);
                        i += 4;
                        status = false;
                    }
                    if (n5 == null)
                    {
                        verts.Add(new Vector3(0.5f, -0.5f, -0.5f) + voxel.Position);
                        verts.Add(new Vector3(-0.5f, -0.5f, -0.5f) + voxel.Position);
                        verts.Add(new Vector3(-0.5f, 0.5f, -0.5f) + voxel.Position);
                        verts.Add(new Vector3(0.5f, 0.5f, -0.5f) + voxel.Position);
                        AddColors(ref colors, voxel.VoxelStyle.color);
                        tris.Add(i);
                        tris.Add(i + 1);
                        tris.Add(i + 2);
                        tris.Add(i);
                        tris.Add(i + 2);
                        tris.Add(i + 3);
                        i += 4;
                        status = false;
                    }
                    if (n6 == null)
                    {
                        verts.Add(new Vector3(0.5f, -0.5f, 0.5f) + voxel.Position);
                        verts.Add(new Vector3(-0.5f, -0.5f, 0.5f) + voxel.Position);
                        verts.Add(new Vector3(-0.5f, 0.5f, 0.5f) + voxel.Position);
                        verts.Add(new Vector3(0.5f, 0.5f, 0.5f) + voxel.Position);
                        AddColors(ref colors, voxel.VoxelStyle.color);
                        tris.Add(i);
                        tris.Add(i + 2);
                        tris.Add(i + 1);
                        tris.Add(i);
                        tris.Add(i + 3);
                        tris.Add(i + 2);
                        i += 4;
                        status = false;
                    }

                    // Writing the flag back lets the next rebuild skip this voxel while it stays
                    // enclosed.
                    voxel.isLandLocked = status;
                }
            }
        }

        // Vertices are assigned before colors and triangles, because the mesh checks triangle
        // indices and the color count against the current vertex count.
        _meshFilter.mesh.vertices = verts.ToArray();
        _meshFilter.mesh.colors = colors.ToArray();
        _meshFilter.mesh.triangles = tris.ToArray();

        // Normals are computed per vertex, and because faces share no vertices each quad keeps a
        // flat normal.
        _meshFilter.mesh.Optimize();
        _meshFilter.mesh.RecalculateNormals();
        _meshFilter.mesh.RecalculateBounds();

        // work around unity collider update bug
        _meshCollider.sharedMesh = null;
        // Clearing and then reassigning sharedMesh makes the collider take up the rebuilt
        // geometry.
        _meshCollider.sharedMesh = _meshFilter.mesh;
    }
}
