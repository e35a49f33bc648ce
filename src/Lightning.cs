/*
 * Builds a mesh once in Start: a 4 by 4 grid of 16 vertices forming 3 by 3 cells over a 500 by 32
 * unit area. The borders keep fixed UVs while the middle row and column stretch.
 */
using UnityEngine;

public class Lightning : MonoBehaviour {

	MeshFilter thisFilter;
	
	// Use this for initialization
	void Start () {
		thisFilter = GetComponent<MeshFilter>();
		Mesh mesh = new Mesh();
		
		// Image size...
		Vector2 imageSize = new Vector2(500f,32f);
		
		// Image size 64x64....
		Vector2 invalidPixels = new Vector2(64f,64f);
		
		// Valid Normalized Pixels
		Vector2 validMin = Vector2.zero;
		// With 64, (32 - 1) / 64 = 0.484375, so validMax is 0.515625 and the middle UV band spans
		// 2 of the 64 pixels.
		validMin.x = (invalidPixels.x*0.5f-1)/invalidPixels.x;
		validMin.y = (invalidPixels.y*0.5f-1)/invalidPixels.y;
		Vector2 validMax = Vector2.one-validMin;
		
		Vector3[] verts = new Vector3[16];
		Vector2 pixels = new Vector2(invalidPixels.x*0.5f-1, invalidPixels.y*0.5f-1);
		if (pixels.x*2f > imageSize.x) {
			pixels.x = imageSize.x*0.5f;
		}
		
		// The border starts at 31 units: x stays 31 because 62 fits in 500, but y is clamped to
		// 16, so the two middle vertex rows both sit at y = 16.
		if (pixels.y*2f > imageSize.y) {
			pixels.y = imageSize.y*0.5f;
		}
		
		int k = 0;
		float[] yVert = new float[]{0,pixels.y,imageSize.y-pixels.y,imageSize.y};
		for (int i=0; i<4; i++) {
			verts[k++] = new Vector3(0, yVert[i], 0);
			verts[k++] = new Vector3(pixels.x, yVert[i], 0);
			verts[k++] = new Vector3(imageSize.x-pixels.x, yVert[i], 0);
			verts[k++] = new Vector3(imageSize.x, yVert[i], 0);
		}
		
		k = 0;
		Vector2[] uvs = new Vector2[16];
		float[] yUV = new float[]{0,validMin.y,validMax.y,1};
		for (int i=0; i<4; i++) {
			uvs[k++] = new Vector3(0, yUV[i], 0);
			uvs[k++] = new Vector3(validMin.x, yUV[i], 0);
			uvs[k++] = new Vector3(validMax.x, yUV[i], 0);
			uvs[k++] = new Vector3(1, yUV[i], 0);
		}
		
		int[] tris = new int[3*18];
		k = 0;
		for (int i=0; i<3; i++) {
			for (int j=0; j<3; j++) {
				// ii is each cell's lower-left vertex, and the cell is split into (ii, ii+1, ii+5)
				// and (ii+5, ii+4, ii); 9 cells of 6 indices fill all 54.
				int ii = j+4*i;
				tris[k++] = 0+ii;
				tris[k++] = 1+ii;
				tris[k++] = 5+ii;
				tris[k++] = 5+ii;
				tris[k++] = 4+ii;
				tris[k++] = 0+ii;
			}
		}
		
		mesh.vertices = verts;
		mesh.triangles = tris;
		mesh.uv = uvs;
		thisFilter.mesh = mesh;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
