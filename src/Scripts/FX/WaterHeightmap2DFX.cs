/*
 * Builds a grid mesh once and displaces its vertices by heights read from a heightmap processor,
 * giving a scrolling 2D water surface. CheckPrepared creates the (meshVW+1) × (meshVH+1) vertex
 * grid with its UVs and triangles. It also works out how many heightmap texels each column and row
 * steps. All samples the heightmap for every vertex, shifted sideways by disp, and writes the
 * raised vertices back. All runs in Start and then every frame while playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterHeightmap2DFX : MonoBehaviour
{
    /// <summary>
    /// A horizontal scroll: multiplied by uScale and wrapped to 0..1, it gives the starting
    /// heightmap column.
    /// </summary>
    public float disp;
    public float uScale = 0.11f;
    public float vScale = 0.1f;
    public float up = 1;
    public float down = -1;
    public float lateral = 3.8f;
    public float meshHeight = 3;
    public bool transposed;
    public int meshVW = 30;
    public int meshVH = 30;

    private const float cameraExtra = 1f;

    public MeshFilter filter;
    /// <summary>
    /// The generated mesh and its lists are serialized but hidden, and CheckPrepared rebuilds them
    /// all only when newMesh is null.
    /// </summary>
    [HideInInspector][SerializeField]private Mesh newMesh;
    [HideInInspector][SerializeField] private List<Vector3> vertices;
    [HideInInspector][SerializeField] private List<Vector3> originalVertices;
    [HideInInspector][SerializeField] private List<Vector2> uvs;
    [HideInInspector][SerializeField] private List<int> tris;

    /// <summary>
    /// Texel steps between neighbouring columns and between neighbouring rows, set in
    /// CheckPrepared.
    /// </summary>
    [HideInInspector][SerializeField] private int xIncr;
    [HideInInspector][SerializeField] private int yIncr;

    private float up2 { get { return up; } }
    /// <summary>
    /// As CameraController.afterLimitProportion goes from 0 to 1, the lower bound of the heightmap
    /// mapping drops by 1 and the mesh grows 1 taller.
    /// </summary>
    private float down2 { get { return down + Mathf.Lerp(0, -1, CameraController.afterLimitProportion); } }
    private float meshHeight2 { get { return meshHeight + Mathf.Lerp(0, 1, CameraController.afterLimitProportion); } }

    public HeightmapProcessorFX m_heightmapProcessor;

    // Start is called before the first frame update
    void Start()
    {
        // Lowers the object by up to 0.5 by the same proportion before the mesh is built, because
        // CheckPrepared reads transform.position.y.
        transform.position += Vector3.up * Mathf.Lerp(0, -0.5f, CameraController.afterLimitProportion);
        All();
    }

    /// <summary>
    /// The shared instance is used only while playing, and the assigned field is used otherwise.
    /// </summary>
    HeightmapProcessorFX heightmapProcessor
    {
        get
        {
            if (Application.isPlaying)
            {
                return HeightmapProcessorFX.instance;
            }
            else
            {
                return m_heightmapProcessor;
            }
        }
    }

    void CheckPrepared()
    {
        if (newMesh == null)
        {
            // The grid has one more vertex than cells in each direction.
            int pos = (meshVH + 1) * (meshVW + 1);
            vertices = new List<Vector3>(pos + 3);
            originalVertices = new List<Vector3>(pos + 3);
            uvs = new List<Vector2>(pos + 3);
            tris = new List<int>((pos * 3) + 3);
            newMesh = new Mesh();

            // The mesh's top and bottom world y become fractions between up2 and down2, which give
            // the v range. At y 0 with height 3, up 1 and down -1, the top 1.5 clamps to 0 and the
            // bottom -1.5 to 1.
            float realUp = transform.position.y + meshHeight2 * 0.5f;
            realUp = Mathf.InverseLerp(up2, down2, realUp);
            float realDown =  transform.position.y - meshHeight2 * 0.5f;
            realDown = Mathf.InverseLerp(up2, down2, realDown);

            // With a heightmap width of 256 and 30 columns, floor(8.53)+1 gives a step of 9
            // texels.
            xIncr = Mathf.FloorToInt((float)heightmapProcessor.width / (float)meshVW) + 1;
            // The row step covers only the band between realUp and realDown, so a narrower band
            // gives smaller steps, never below 1.
            yIncr = Mathf.FloorToInt((heightmapProcessor.width * (realDown - realUp)) / (float)meshVH) + 1;

            for (int y = 0; y < meshVH + 1; y++)
            {
                for (int x = 0; x < meshVW + 1; x++)
                {
                    // x spans -lateral to lateral, and y runs from +half of meshHeight2 down to
                    // -half, with row 0 at the top.
                    float xPos = lateral * 2f / meshVW * x - lateral;
                    float yPos = meshHeight2 / meshVH * -y + meshHeight2 * 0.5f;

                    vertices.Add(new Vector3(xPos, yPos, 0));
                    originalVertices.Add(new Vector3(xPos, yPos, 0));
                    // u runs 0..1 across the grid, and v runs from realUp to realDown down the
                    // rows.
                    uvs.Add(new Vector2((float)x / (float)meshVW, Mathf.Lerp(realUp, realDown, ((float)y / (float)meshVH))));
                }
            }

            for (int y = 0; y < meshVH; y++)
            {
                for (int x = 0; x < meshVW; x++)
                {
                    // Each cell gets two triangles from its four corners, indexed row by row with
                    // meshVW+1 vertices per row.
                    tris.Add(x + y * (meshVW + 1));
                    tris.Add(x + 1 + y * (meshVW + 1));
                    tris.Add(x + (y + 1) * (meshVW + 1));

                    tris.Add(x + 1 + y * (meshVW + 1));
                    tris.Add(x + (y + 1) * (meshVW + 1));
                    tris.Add(x + 1 + (y + 1) * (meshVW + 1));
                }
            }

            newMesh.SetVertices(vertices);
            newMesh.SetUVs(0, uvs);
            newMesh.SetTriangles(tris, 0);
            filter.mesh = newMesh;
        }
    }

    void All()
    {
        CheckPrepared();

        // Sampling starts at the wrapped disp column and at the row given by the top v.
        Vector2 startUV = new Vector2(disp * uScale % 1f, uvs[0].y);
        int xPos = Mathf.FloorToInt(startUV.x * heightmapProcessor.width);
        int yPos = Mathf.FloorToInt(startUV.y * heightmapProcessor.width);
        // The fractional part of the start column blends each sample with the next column. A start
        // of 10.4 gives column 10 and a blend of 0.4.
        float lerpVal = (startUV.x * heightmapProcessor.width) - xPos;
        int startXPos = xPos;
        int XPos2 = xPos + 1;


        for (int y = 0; y < meshVH + 1; y++)
        {
            for (int x = 0; x < meshVW + 1; x++)
            {
                // Column and row indices wrap by the heightmap width, and rows use that same
                // width. A single subtraction brings an index back in range only while each step
                // is smaller than the width.
                if (startXPos >= heightmapProcessor.width)
                {
                    startXPos -= heightmapProcessor.width;
                }

                if (XPos2 >= heightmapProcessor.width)
                {
                    XPos2 -= heightmapProcessor.width;
                }

                if (yPos >= heightmapProcessor.width)
                {
                    yPos -= heightmapProcessor.width;
                }

                // transposed is passed straight through to the processor.
                float height1 = heightmapProcessor.Get(startXPos, yPos, transposed);
                float height2 = heightmapProcessor.Get(XPos2, yPos, transposed);
                float realHeight = Mathf.Lerp(height1, height2, lerpVal);

                // Displacement always starts from the undisplaced grid, so heights never build up
                // across frames.
                Vector3 pos = originalVertices[y * (meshVW + 1) + x];
                pos.y += realHeight * vScale;
                vertices[y * (meshVW + 1) + x] = pos;

                startXPos += xIncr;
                XPos2 += xIncr;
            }

            // Each row restarts at the first column and moves down yIncr texels.
            startXPos = xPos;
            XPos2 = xPos + 1;

            yPos += yIncr;
        }
        // Uploads only the displaced vertices, and the UVs and triangles stay as built.
        newMesh.SetVertices(vertices);
    }

    // Update is called once per frame
    void Update()
    {
        // Outside play mode, the vertices are not recomputed here.
        if (Application.isPlaying)
        {
            All();
        }
    }
}
