/*
 * Builds and edits a voxel model split into chunk objects, each a ChunkRenderer drawing one mesh.
 * The Start coroutine sorts every voxel of bloxData.Voxels into its chunk, rebuilds each chunk's
 * mesh once and then calls the completion delegate. Edit methods update bloxData.Voxels and the
 * owning chunk, recompute the land-locked flag of neighbouring voxels, and rebuild only the chunks
 * recorded in _modifiedChunks. That set is filled as a side effect of getChunkForVoxel, so any
 * chunk looked up during an edit gets redrawn. The edit methods need create to have run first,
 * because create allocates both chunk dictionaries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


/// <summary>
/// Blox renderer generates voxel models
/// It is main class for all voxel renders
/// It also handles mesh combinning for voxels.
/// It creates "chunks" which are smaller portions of main voxel model.
/// chunks are then combined into one vertex buffer and drawn in 
/// one draw call.
/// </summary>
public class BloxRenderer : MonoBehaviour
{

    /// <summary>
    /// Prefab that getChunkForVoxel clones for every new chunk.
    /// </summary>
    public ChunkRenderer chunkRenderer;
    public BloxData bloxData;
    /// <summary>
    /// Chunks keyed by their base corner, which getChunkForVoxel computes from whole-number
    /// coordinates.
    /// </summary>
    public Dictionary<Vector3, ChunkRenderer> chunks;
    /// <summary>
    /// Chunks touched by the current edit, keyed by chunk name so that repeated lookups of one
    /// chunk add it once; each edit method clears it before starting.
    /// </summary>
    private Dictionary<String, ChunkRenderer> _modifiedChunks;
    /// <summary>
    /// Edge length of a chunk in voxel units, used for the corner rounding in getChunkForVoxel.
    /// </summary>
    private int chunkSize = 10;

    private bool _verbose = false;
    /// <summary>
    /// Called once at the end of create, after every chunk mesh is rebuilt; it may be null.
    /// </summary>
    private BloxRendererComplete _delegate;


    public BloxRendererComplete Delegate
    {
        get
        {
            return _delegate;
        }

        set
        {
            _delegate = value;
        }
    }


    /// <summary>
    /// Runs create as a coroutine, so bloxData must be assigned before create reads it after its
    /// short wait.
    /// </summary>
    private void Start()
    {
        StartCoroutine(create());
    }

    public void OnDestroy()
    {
        bloxData = null;
        chunks = null;
        _modifiedChunks = null;
    }

    /// <summary>
    /// Create Blox mesh.
    /// </summary>
    /// <remarks>
    /// This will clear all chunks and redraw them
    /// </remarks>
    IEnumerator create()
    {
        // wait a little bit (not loaded avatar job...)
        yield return new WaitForSeconds(0.01f);

        float t1 = Time.realtimeSinceStartup;

        if (_verbose)
        {
            Dbg.Log("Starting blox creation");
        }
        // Allocates the chunk map and the modified set that every edit method relies on.
        chunks = new Dictionary<Vector3, ChunkRenderer>();
        _modifiedChunks = new Dictionary<string, ChunkRenderer>();
        foreach (VoxelData voxelData in bloxData.Voxels.Values)
        {

            // This loop only sorts voxels into chunks; the meshes are built in a single pass
            // afterwards, so each chunk is rebuilt once rather than once per voxel.
            ChunkRenderer chunk = getChunkForVoxel(voxelData.Position);
            chunk.AddVoxel(voxelData.Position, voxelData);

        }
        foreach (ChunkRenderer chunk in chunks.Values)
        {
            chunk.RegenerateMeshes();
        }

        // renderer is free now
        if (_verbose)
        {
            Dbg.Log("Blox created in " + (Time.realtimeSinceStartup - t1) + "s");
        }

        if(_delegate != null)
        {
            _delegate();
        }
    }

    /// <summary>
    /// Adds new voxel to Blox
    /// </summary>
    /// <remarks>
    /// All relevant chunks will be redrawn.
    /// </remarks>
    /// <param name="pPosition">Position of new voxel.</param>
    /// <param name="pStyle">Style of new voxel (just color).</param>
    public void AddVoxel(Vector3int pPosition, VoxelStyle pStyle)
    {
        _modifiedChunks.Clear();
        ChunkRenderer chunk = getChunkForVoxel(pPosition);
        VoxelData vox = new VoxelData(pPosition, pStyle);
        // The model data is updated before the neighbour checks, because CheckNeighbour reads
        // bloxData.Voxels to decide land-locked status.
        bloxData.Voxels[pPosition] = vox;
        chunk.AddVoxel(vox.Position, vox);
        // The neighbours may now be fully enclosed, so their flags are recomputed and their chunks
        // are marked for redraw; the new voxel keeps the flag its VoxelData was created with.
        CheckNeighbours(pPosition);
        foreach (ChunkRenderer chunks in _modifiedChunks.Values)
        {
            chunks.RegenerateMeshes();
        }
    }

    /// <summary>
    /// Removes the voxel at pPosition and returns whether the model held it. The owning chunk is
    /// created if absent, and each of the six neighbours loses its land-locked flag, so its newly
    /// exposed face is drawn again.
    /// </summary>
    public bool RemoveVoxel(Vector3int pPosition)
    {

        _modifiedChunks.Clear();
        ChunkRenderer chunk = getChunkForVoxel(pPosition);
        bool edited = bloxData.Voxels.Remove(pPosition);

        chunk.RemoveVoxel(pPosition);
        CheckNeighbours(pPosition);
        foreach (ChunkRenderer chunks in _modifiedChunks.Values)
        {
            chunks.RegenerateMeshes();
        }
        return edited;
    }

    /// <summary>
    /// Adds or replaces each voxel that has a style; null entries and entries without a style are
    /// skipped. With pCheckNeighbours false, only the data and chunk membership change, so
    /// land-locked flags and neighbour chunks are not updated, though the owning chunks are still
    /// rebuilt.
    /// </summary>
    public void AddVoxels(Dictionary<Vector3int, VoxelData> pVoxels, bool pCheckNeighbours = true)
    {
        _modifiedChunks.Clear();
        foreach (VoxelData vox in pVoxels.Values)
        {
            if (vox != null && vox.VoxelStyle != null)
            {
                ChunkRenderer chunk = getChunkForVoxel(vox.Position);
                bloxData.Voxels[vox.Position] = vox;

                chunk.AddVoxel(vox.Position, vox);
                if (pCheckNeighbours)
                {
                    CheckNeighbours(vox.Position);
                    // Also recomputes the added voxel's own flag, which becomes true only when all
                    // six of its neighbours exist.
                    CheckNeighbour(vox.Position);
                }
            }
        }
        foreach (ChunkRenderer chunks in _modifiedChunks.Values)
        {
            chunks.RegenerateMeshes();
        }
    }

    /// <summary>
    /// Removes each non-null voxel by its Position rather than by its dictionary key, then clears
    /// neighbour flags as RemoveVoxel does; all touched chunks are rebuilt once at the end.
    /// </summary>
    public void RemoveVoxels(Dictionary<Vector3int, VoxelData> pVoxels)
    {


        _modifiedChunks.Clear();
        foreach (VoxelData vox in pVoxels.Values)
        {
            if (vox != null)
            {
                ChunkRenderer chunk = getChunkForVoxel(vox.Position);
                bloxData.Voxels.Remove(vox.Position);

                chunk.RemoveVoxel(vox.Position);
                CheckNeighbours(vox.Position);
            }
        }


        foreach (ChunkRenderer chunks in _modifiedChunks.Values)
        {
            chunks.RegenerateMeshes();
        }
    }

    /// <summary>
    /// Restyles an existing voxel in place and rebuilds only its own chunk, since a style change
    /// does not alter which faces are exposed. Returns false when there is no voxel or when
    /// pNewStyle equals the current style under ==.
    /// </summary>
    public bool replaceVoxelStyle(Vector3int pPosition, VoxelStyle pNewStyle)
    {
        VoxelData vox = getVoxel(pPosition);
        if (vox != null && vox.VoxelStyle != pNewStyle)
        {
            vox.VoxelStyle = pNewStyle;
            ChunkRenderer chunk = getChunkForVoxel(pPosition);
            chunk.RegenerateMeshes();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Empties the model and every chunk, then rebuilds each chunk to an empty mesh; the chunk
    /// objects themselves stay in chunks.
    /// </summary>
    public void Clear()
    {

        bloxData.Voxels.Clear();
        foreach (ChunkRenderer chunk in chunks.Values)
        {
            chunk.Clear();
            chunk.RegenerateMeshes();
        }
    }

    /// <summary>
    /// Returns null when no voxel is at pPosition.
    /// </summary>
    public VoxelData getVoxel(Vector3int pPosition)
    {
        VoxelData vox = null;
        bloxData.Voxels.TryGetValue(pPosition, out vox);
        return vox;
    }

    /// <summary>
    /// Rebuilds every chunk, regardless of _modifiedChunks.
    /// </summary>
    public void refreshAll()
    {

        foreach (ChunkRenderer chunk in chunks.Values)
        {
            chunk.RegenerateMeshes();
        }
    }

    /// <summary>
    /// Re-evaluates the six face-adjacent positions around pPosition; pPosition itself is not
    /// checked.
    /// </summary>
    private void CheckNeighbours(Vector3int pPosition)
    {
        CheckNeighbour(pPosition + new Vector3int(-1, 0, 0));
        CheckNeighbour(pPosition + new Vector3int(1, 0, 0));
        CheckNeighbour(pPosition + new Vector3int(0, -1, 0));
        CheckNeighbour(pPosition + new Vector3int(0, 1, 0));
        CheckNeighbour(pPosition + new Vector3int(0, 0, -1));
        CheckNeighbour(pPosition + new Vector3int(0, 0, 1));
    }

    /// <summary>
    /// A voxel at pPos becomes land-locked only when all six face neighbours exist, and that flag
    /// makes ChunkRenderer skip it entirely. Empty positions are ignored.
    /// </summary>
    private void CheckNeighbour(Vector3int pPos)
    {
        VoxelData voxel = null;
        bloxData.Voxels.TryGetValue(pPos, out voxel);

        if (voxel != null)
        {
            VoxelData n1 = bloxData.getNeighbour(BloxData.Direction.XMINUS, pPos);
            VoxelData n2 = bloxData.getNeighbour(BloxData.Direction.XPLUS, pPos);
            VoxelData n3 = bloxData.getNeighbour(BloxData.Direction.YMINUS, pPos);
            VoxelData n4 = bloxData.getNeighbour(BloxData.Direction.YPLUS, pPos);
            VoxelData n5 = bloxData.getNeighbour(BloxData.Direction.ZMINUS, pPos);
            VoxelData n6 = bloxData.getNeighbour(BloxData.Direction.ZPLUS, pPos);

            
            bool status;

            if (n1 != null && n2 != null && n3 != null && n4 != null && n5 != null && n6 != null)
            {
                status = true;
            }
            else
            {
                status = false;
            }

            if (!status)
            {
                // The lookup is kept for its side effect: it adds the neighbour's chunk to
                // _modifiedChunks, so that chunk is redrawn with its newly exposed faces even when
                // it differs from the edited voxel's chunk.
                ChunkRenderer chunk = getChunkForVoxel(pPos);
            }

            voxel.isLandLocked = status;
        }
    }

    /// <summary>
    /// Finds or creates the chunk for a position by subtracting each coordinate's remainder by
    /// chunkSize, so x = 23 gives 23 - 3 = 20. The C# remainder keeps the sign, so x = -3 gives -3
    /// - (-3) = 0, the same key as x = 3.
    /// </summary>
    private ChunkRenderer getChunkForVoxel(Vector3int pPosition)
    {
        ChunkRenderer chunk = null;
        int x = (pPosition.x - (pPosition.x % chunkSize));
        int y = (pPosition.y - (pPosition.y % chunkSize));
        int z = (pPosition.z - (pPosition.z % chunkSize));
        chunks.TryGetValue(new Vector3(x, y, z), out chunk);
        if (chunk == null)
        {
            // New chunks sit at the parent's origin with no rotation, because ChunkRenderer writes
            // vertices at absolute voxel positions.
            chunk = Instantiate(chunkRenderer, Vector3.zero, Quaternion.identity) as ChunkRenderer;
            chunk.gameObject.layer = LayerMask.NameToLayer("chunk");
            chunk.transform.parent = transform;
            chunk.transform.localPosition = Vector3.zero;
            chunk.transform.localRotation = Quaternion.identity;
            chunk.bloxRenderer = this;
            chunk.name = "chunk(" + x + "," + y + "," + z + ")";
            chunks.Add(new Vector3(x, y, z), chunk);

        }
        // Every lookup, including one that finds an existing chunk, marks that chunk for the next
        // rebuild pass.
        _modifiedChunks[chunk.name] = chunk;
        return chunk;
    }
}
