/*
 * Writes the voxel model as a Wavefront OBJ mesh with a companion MTL file, skipping land-locked
 * voxels. A first pass collects every cube corner, dropping duplicates, and gives each corner a
 * 1-based vertex index. It also collects the distinct colours, which become materials color0,
 * color1 and so on. A second pass emits two triangles for each cube face whose neighbouring cell
 * is empty, grouped by colour so that each group follows a single usemtl line. The .mtl file is
 * written before the .obj file.
 */
using UnityEngine;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;

public class ObjExporter {
    public static void Export(BloxData bloxData, string filepath, string filename) {
        
        StringBuilder content = new StringBuilder();
        StringBuilder verticesSB = new StringBuilder();
        StringBuilder materialSB = new StringBuilder();
        List<Vector3int> vertices = new List<Vector3int>();
        Dictionary<Vector3int, int> verticesMap;
        List<Color> colorList = new List<Color>();

        // Each voxel contributes the eight corners of its unit cube, from Position to Position +
        // (1,1,1).
        foreach (VoxelData v in bloxData.Voxels.Values) {
            // do not export the land locked blocks. they are only in space just above ground for modifier purposes
            if (!v.isLandLocked) {
                colorList.Add(v.VoxelStyle.color);

                vertices.Add(v.Position);
                vertices.Add(v.Position + Vector3.up);
                vertices.Add(v.Position + Vector3.forward);
                vertices.Add(v.Position + Vector3.up + Vector3.forward);
                vertices.Add(v.Position + Vector3.right);
                vertices.Add(v.Position + Vector3.right + Vector3.up);
                vertices.Add(v.Position + Vector3.right + Vector3.forward);
                vertices.Add(v.Position + Vector3.right + Vector3.up + Vector3.forward);
            }
        }

        // Adjacent voxels share corners, so this keeps a shared corner as a single vertex.
        vertices = vertices.Distinct().ToList();

        // OBJ vertex indices start at 1. The counter increases in list order, so a corner's index
        // matches the order in which the v lines are written below; e.g. the third distinct corner
        // is index 3.
        int counter = 1;
        verticesMap = vertices.ToDictionary(v => v, v => counter++);        

        foreach (Vector3int v in vertices) {
            // X is negated on output, which mirrors the mesh along that axis.
            verticesSB.Append(string.Format("v {0} {1} {2}\n", -v.x, v.y, v.z));
        }

        // A colour's position in this list sets its material name, and the same order is used for
        // the usemtl groups, so the two files match.
        colorList = colorList.Distinct().ToList();
        var materialMap = new Dictionary<Color, StringBuilder>();

        for (int i = 0; i < colorList.Count; i++) {
            Color c = colorList[i];
            materialSB.Append(string.Format("newmtl color{0} \n", i));
            materialSB.Append(string.Format("Kd {0:0.000} {1:0.000} {2:0.000}\n", c.r, c.g, c.b));
            materialSB.Append(string.Format("Ks 0.000 0.000 0.000\n", c.r, c.g, c.b));
            materialSB.Append("\n");

            // One face buffer per colour, so that faces can be written grouped by material after
            // the loop.
            materialMap.Add(c, new StringBuilder());
        }

        // Errors are logged and rethrown. If the .mtl file fails, the .obj file is never written.
        try {
            using (StreamWriter writer = new StreamWriter(filepath + "/" + filename + ".mtl")) {
                writer.WriteLine(materialSB.ToString());
            }
        } catch (System.Exception) {
            Dbg.Log("Error creating MTL");
            throw;
        }

        // The material library is referenced by bare file name, so both files must sit in the same
        // folder.
        content.Append("mtllib " + filename + ".mtl\n");
        content.Append(verticesSB.ToString());

        // A face is emitted only where the adjacent cell holds no voxel. Any voxel counts as a
        // neighbour, land-locked ones included, so faces against land-locked voxels are omitted.
        foreach (VoxelData v in bloxData.Voxels.Values) {
            if (!v.isLandLocked) { // ignore the floor blocks we use for modifier plugin
                StringBuilder colorSB;
                // Always finds a buffer, because every non-land-locked colour was registered in
                // the first pass.
                materialMap.TryGetValue(v.VoxelStyle.color, out colorSB);

                VoxelData neighbor_XMINUS = bloxData.getNeighbour(BloxData.Direction.XMINUS, v.Position);
                VoxelData neighbor_XPLUS = bloxData.getNeighbour(BloxData.Direction.XPLUS, v.Position);
                VoxelData neighbor_YMINUS = bloxData.getNeighbour(BloxData.Direction.YMINUS, v.Position);
                VoxelData neighbor_YPLUS = bloxData.getNeighbour(BloxData.Direction.YPLUS, v.Position);
                VoxelData neighbor_ZMINUS = bloxData.getNeighbour(BloxData.Direction.ZMINUS, v.Position);
                VoxelData neighbor_ZPLUS = bloxData.getNeighbour(BloxData.Direction.ZPLUS, v.Position);

                // Each exposed face is a quad over four of the cube's corners, split into the
                // triangles (v1,v2,v3) and (v1,v3,v4). All the corners were added in the first
                // pass, so each lookup finds an index.
                if (neighbor_XMINUS == null) {
                    int v1;
                    verticesMap.TryGetValue(v.Position, out v1);
                    int v2;
                    verticesMap.TryGetValue(v.Position + Vector3.up, out v2);
                    int v3;
                    verticesMap.TryGetValue(v.Position + Vector3.up + Vector3.forward, out v3);
                    int v4;
                    verticesMap.TryGetValue(v.Position + Vector3.forward, out v4);

                    colorSB.Append(string.Format("f {0} {1} {2} \n", v1, v2, v3));
                    colorSB.Append(string.Format("f {0} {1} {2} \n", v1, v3, v4));
                }

                if (neighbor_XPLUS == null) {
                    int v1;
                    verticesMap.TryGetValue(v.Position + Vector3.right, out v1);
                    int v2;
                    verticesMap.TryGetValue(v.Position + Vector3.right + Vector3.forward, out v2);
                    int v3;
                    verticesMap.TryGetValue(v.Position + Vector3.right + Vector3.forward + Vector3.up, out v3);
                    int v4;
                    verticesMap.TryGetValue(v.Position + Vector3.right + Vector3.up, out v4);

                    colorSB.Append(string.Format("f {0} {1} {2} \n", v1, v2, v3));
                    colorSB.Append(string.Format("f {0} {1} {2} \n", v1, v3, v4));
                }

                if (neighbor_YMINUS == null) {
                    int v1;
                    verticesMap.TryGetValue(v.Position, out v1);
                    int v2;
                    verticesMap.TryGetValue(v.Position + Vector3.forward, out v2);
                    int v3;
                    verticesMap.TryGetValue(v.Position + Vector3.forward + Vector3.right, out v3);
                    int v4;
                    verticesMap.TryGetValue(v.Position + Vector3.right, out v4);

                    colorSB.Append(string.Format("f {0} {1} {2} \n", v1, v2, v3));
                    colorSB.Append(string.Format("f {0} {1} {2} \n", v1, v3, v4));
                }

                if (neighbor_YPLUS == null) {
                    int v1;
                    verticesMap.TryGetValue(v.Position + Vector3.up, out v1);
                    int v2;
                    verticesMap.TryGetValue(v.Position + Vector3.up + Vector3.right, out v2);
                    int v3;
                    verticesMap.TryGetValue(v.Position + Vector3.up + Vector3.right + Vector3.forward, out v3);
                    int v4;
                    verticesMap.TryGetValue(v.Position + Vector3.up + Vector3.forward, out v4);

                    colorSB.Append(string.Format("f {0} {1} {2} \n", v1, v2, v3));
                    colorSB.Append(string.Format("f {0} {1} {2} \n", v1, v3, v4));
                }

                if (neighbor_ZMINUS == null) {
                    int v1;
                    verticesMap.TryGetValue(v.Position, out v1);
                    int v2;
                    verticesMap.TryGetValue(v.Position + Vector3.right, out v2);
                    int v3;
                    verticesMap.TryGetValue(v.Position + Vector3.right + Vector3.up, out v3);
                    int v4;
                    verticesMap.TryGetValue(v.Position + Vector3.up, out v4);

                    colorSB.Append(string.Format("f {0} {1} {2} \n", v1, v2, v3));
                    colorSB.Append(string.Format("f {0} {1} {2} \n", v1, v3, v4));
                }

                if (neighbor_ZPLUS == null) {
                    int v1;
                    verticesMap.TryGetValue(v.Position + Vector3.forward, out v1);
                    int v2;
                    verticesMap.TryGetValue(v.Position + Vector3.forward + Vector3.up, out v2);
                    int v3;
                    verticesMap.TryGetValue(v.Position + Vector3.forward + Vector3.up + Vector3.right, out v3);
                    int v4;
                    verticesMap.TryGetValue(v.Position + Vector3.forward + Vector3.right, out v4);

                    colorSB.Append(string.Format("f {0} {1} {2} \n", v1, v2, v3));
                    colorSB.Append(string.Format("f {0} {1} {2} \n", v1, v3, v4));
                }

            }
        }


        // Writes each material's faces under its usemtl line. A colour with no exposed faces still
        // gets a usemtl line with nothing after it.
        for (int i = 0; i < colorList.Count; i++) {
            StringBuilder tbuilder;
            materialMap.TryGetValue(colorList[i], out tbuilder);
            content.Append(string.Format("usemtl color{0} \n", i));
            content.Append(tbuilder.ToString());
        }

        try {
            using (StreamWriter writer = new StreamWriter(filepath + "/" + filename + ".obj")) {
                writer.WriteLine(content.ToString());
            }
        } catch (System.Exception) {
            Dbg.Log("Error creating OBJ");
            throw;
        }

        Dbg.Log("EXPORT COMPLETE");
    }
}
