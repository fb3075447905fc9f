/*
 * Builds a water strip mesh with two vertex rows and meshVW columns, then each frame shifts every
 * column vertically by a heightmap profile scrolled by disp. CheckPrepared builds the mesh once,
 * sampling the singleton processor during play and the serialized m_heightmapProcessor otherwise.
 * Start builds the mesh, lowers the object by up to 0.5 as afterLimitProportion nears 1, and
 * applies heights. GetHeightAt samples the same profile at a local x.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class WaterHeightmapFX : MonoBehaviour {

	private float up2{
		get{
			return this.up;
		}
	}

	/// <summary>
	/// Mathf.Lerp clamps t, so down2 falls by at most 1 as afterLimitProportion goes from 0 to 1;
	/// meshHeight2 likewise grows by at most 1.
	/// </summary>
	private float down2{
		get{
			return this.down + Mathf.Lerp(0, -1, CameraController.afterLimitProportion);
		}
	}

	private float meshHeight2{
		get{
			return this.meshHeight + Mathf.Lerp(0, 1, CameraController.afterLimitProportion);
		}
	}

	public float disp = 0;

	public float uScale = 0.11f;
	public float vScale = 0.1f;

	public float up = 1f;
	public float down = -1f;

	public float lateral = 3.8f;

	public float meshHeight = 3;

	const float cameraExtra = 1f;

	const int meshVH = 1;

	public int meshVW = 30;

	public MeshFilter filter;
	/// <summary>
	/// Serialized so a built mesh persists; CheckPrepared rebuilds only while newMesh is null.
	/// </summary>
	[HideInInspector][SerializeField]Mesh newMesh;
	[HideInInspector][SerializeField]List<Vector3> vertices;
	[HideInInspector][SerializeField]List<Vector3> originalVertices;
	[HideInInspector][SerializeField]List<Vector2> uvs;
	[HideInInspector][SerializeField]List<int> tris;


	[HideInInspector][SerializeField]int xIncr;
	[HideInInspector][SerializeField]int yIncr;

	public HeightmapProcessorFX m_heightmapProcessor;

	private HeightmapProcessorFX heightmapProcessor{
		get{
			if (Application.isPlaying)
                return HeightmapProcessorFX.instance;
            else
                return m_heightmapProcessor;
		}
	}

	float prePos;	

	void Start(){
		if (Application.isPlaying){

			prePos = this.transform.position.y;

			CheckPrepared();
			this.transform.position += Vector3.up * Mathf.Lerp(0, -0.5f, CameraController.afterLimitProportion);
			All();
		}
	}

	public void CheckPrepared(){
		if (newMesh == null && heightmapProcessor != null){
			int size = 2 * (meshVW + 1);
			vertices = new List<Vector3>(size + 3);
			originalVertices = new List<Vector3>(size + 3);
			uvs = new List<Vector2>(size + 3);
			tris = new List<int>(size * 3 + 3);

			newMesh = new Mesh ();

			// Maps the strip's top and bottom local y into the 0..1 span from up2 to down2. With
			// y=0, height 3, up 1 and down -1: top 1.5 gives -0.25, and bottom -1.5 gives 1.25.
			float posYUp = this.transform.localPosition.y + this.meshHeight2 * 0.5f;
			posYUp = (posYUp - this.up2) / (this.down2 - this.up2);

			float posYDown = this.transform.localPosition.y + this.meshHeight2 * -0.5f;
			posYDown = (posYDown - this.up2) / (this.down2 - this.up2);

			// Heightmap columns stepped per vertex column. With width 256, meshVW 30 and uScale
			// 0.11: (256/30+1)*0.11 is about 1.05, which floors to 1.
			xIncr = Mathf.FloorToInt(((float)heightmapProcessor.width/(float)meshVW + 1) * uScale);
			yIncr = Mathf.FloorToInt((float)heightmapProcessor.width * (posYDown - posYUp)/((float)meshVH) + 1);

			// Row 0 sits at +meshHeight2/2 and row 1 at -meshHeight2/2; x spans -lateral..lateral
			// evenly. A vertex's index is y*(meshVW+1)+x.
			for (int y = 0; y < 2; y++) {
					for (int x = 0; x < meshVW + 1; x++) {
						float posX = (lateral * 2) / meshVW * x - lateral;
						float posY = (meshHeight2 / 1) * -y + meshHeight2 * 0.5f;
						vertices.Add (new Vector3(posX, posY, 0f));
						originalVertices.Add (new Vector3(posX,posY, 0f));
						uvs.Add (new Vector2 ((float)x / (float)(meshVW), Mathf.Lerp (posYUp, posYDown, y / (float)1)));
					}
			}
			// Two triangles per column quad; with meshVW 30, x=0 gives (0,1,31) and (1,31,32).
			for (int y = 0; y < meshVH; y++) {
				for (int x = 0; x < meshVW; x++) {
					tris.Add (x + y * (meshVW + 1));
					tris.Add (x + 1 + y * (meshVW + 1));
					tris.Add (x + (y + 1) * (meshVW + 1));

					tris.Add (x + 1 + y * (meshVW + 1));
					tris.Add (x + (y + 1) * (meshVW + 1));
					tris.Add (x + 1 + (y + 1) * (meshVW + 1));
				}
			}

			newMesh.SetVertices (vertices);
			newMesh.SetUVs (0, uvs);
			newMesh.SetTriangles (tris, 0);

			filter.mesh = newMesh;

		}
	}

	/// <summary>
	/// Needs CheckPrepared first because it reads uvs[0]. Maps x to 0..1, adds disp, scales by
	/// uScale, wraps modulo 1, then lerps between that heightmap column and the next, wrapping past
	/// width.
	/// </summary>
	public float GetHeightAt(float _xPos){
		float xRatio = Mathf.InverseLerp(-lateral, lateral, _xPos);
		Vector2 UV = new Vector2(((xRatio + disp) * this.uScale) % 1, uvs[0].y);
		

		int idX = Mathf.FloorToInt(UV.x * (float)heightmapProcessor.width);

		float multiplierX = UV.x * (float)heightmapProcessor.width - idX;

		int idX1 = idX;
		int idX2 = idX + 1;
		if(idX1 > heightmapProcessor.width - 1){
			idX1 -= heightmapProcessor.width;
		}
		if(idX2 > heightmapProcessor.width - 1){
			idX2 -= heightmapProcessor.width;
		}

		float value = heightmapProcessor.GetSimple(idX1);
		float value2 = heightmapProcessor.GetSimple(idX2);
		float endValue = Mathf.Lerp(value, value2, multiplierX);
		return endValue * this.vScale;
	}

	/// <summary>
	/// Every vertex column uses the same fractional blend, offset by xIncr columns; both rows of a
	/// column get the same offset. Wrapping subtracts width once.
	/// </summary>
	public void All(){
		CheckPrepared ();
		Vector2 UV = new Vector2((disp * this.uScale)%1, uvs[0].y);
		

		int idX = Mathf.FloorToInt(UV.x * (float)heightmapProcessor.width);

		float multiplierX = UV.x * (float)heightmapProcessor.width - idX;

		int idX1 = idX;
		int idX2 = idX + 1;

		for(int y = 0; y < 2; y ++){
			for(int x = 0; x < this.meshVW + 1; x ++){
				if(idX1 > heightmapProcessor.width - 1){
					idX1 -= heightmapProcessor.width;
				}
				if(idX2 > heightmapProcessor.width - 1){
					idX2 -= heightmapProcessor.width;
				}

				float value = heightmapProcessor.GetSimple(idX1);
				float value2 = heightmapProcessor.GetSimple(idX2);
				float endValue = Mathf.Lerp(value, value2, multiplierX);
				Vector3 vertex = originalVertices[y * (this.meshVW + 1) + x];
				vertex.y += endValue * this.vScale;
				vertices [y * (this.meshVW + 1) + x] = vertex;
				idX1 += xIncr;
				idX2 += xIncr;
			}
			// Each row restarts from the column chosen by disp.
			idX1 = idX;
			idX2 = idX + 1;
		}

		newMesh.SetVertices (vertices);
	}

	void Update () {
		if (Application.isPlaying){
			All ();
		}
	}
}
