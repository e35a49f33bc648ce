/*
 * Grows a random bolt and reveals it by tweening the material's _Progress. The bolt is a 50-step
 * trunk heading down, with side branches, and each branch becomes a tapering strip mesh. Start
 * must run before Generate, since it caches the material and hides the renderer. uv2.x holds each
 * vertex's distance divided by its branch's end distance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LightningGenerator : MonoBehaviour {

	Vector3[] poses;
	
	public float startWidth = 5f;
	public float endWidth = 0.2f;
	
	
	int count = 50;
	
	List<Branch> branches = new List<Branch>();
	
	struct Branch {
		public float startDistance;
		public float distance;
		public float angle;
		public int cptBeforeBranch;
		public List<Vector3> points;
		public int count;
		public Branch (int i) {
			points = new List<Vector3>();
			angle = 0f;
			cptBeforeBranch = Random.Range(3,10);
			count = 0;
			distance = 0f;
			startDistance = 0f;
		}
	}
	
	/// <summary>
	/// The mean of four Random.value draws stays in 0..1 but clusters near 0.5, so most turns are
	/// small.
	/// </summary>
	float randomValue {
		get {
			float rand = 0f;
			for (int i=0; i<4; i++) {
				rand += Random.value;
			}
			return rand/4;
		}
	}

	Material _mat;
	public MeshRenderer _thisRenderer;
	public Color startColor = new Color(1,1,1,0.5f);
	public Color flashColor = new Color(1,1,1,1);
	public Coroutine Generate (float timeScale) {
		return StartCoroutine(coGenerate(timeScale));
	}
	
	IEnumerator coGenerate (float timeScale) {
		Build();
		// Shows the bolt in startColor and tweens _Progress from 0 to 1 over 0.3 × timeScale
		// seconds, then switches to flashColor. Hiding the renderer is left to the caller.
		float time = 0.3f*timeScale;
		_thisRenderer.enabled = true;
		_mat.SetColor("_Color",startColor);
		yield return StartCoroutine(Globals.coTweenLerp(time, 0f, 1f, delegate(float t){
			_mat.SetFloat("_Progress",t);
		}, Globals.easeInOutCubic));
		_mat.SetColor("_Color",flashColor);
	}
	
	void Start () {
		_thisRenderer = GetComponent<MeshRenderer>();
		_mat = _thisRenderer.material;
		_thisRenderer.enabled = false;
	}
	
	void Build() {
		Branch first = new Branch(0);
		first.points.Add(Vector3.zero);
		first.angle = -90f*Mathf.PI/180f;
		first.count = count;
		
		branches.Clear();
		branches.Add(first);
		bool ok = true;
		
		while (ok) {
			ok = false;
			// branches.Count is re-read each pass, so branches added in a pass also grow in that
			// pass. Building ends when every count is zero.
			for (int i=0; i<branches.Count; i++) {
				Branch b = branches[i];
				if (b.count == 0) { continue; }
				
				b.count--;
				ok = true;
				
				// Turns by -45 to 45 degrees, then pulls 15% back toward straight down (-90°), so
				// the path wanders but keeps descending.
				b.angle += (randomValue-0.5f)*90*Mathf.PI/180f;
				
				b.angle = Mathf.Lerp(b.angle,-90f*Mathf.PI/180f,0.15f);
				
				float dist = Random.Range(15f,35f);
				Vector3 pos = b.points[b.points.Count-1];
				pos.x += dist*Mathf.Cos(b.angle);
				pos.y += dist*Mathf.Sin(b.angle);
				
				b.distance += dist;
				
				b.points.Add(pos);
				b.cptBeforeBranch--;
				
				if (b.cptBeforeBranch <= 0) {
					Branch b1 = new Branch(0);
					b1.points.Add(pos);
					b1.angle = Mathf.Sign(Random.value-0.5f)*Random.Range(50f,90f)*Mathf.PI/180f+b.angle;
					// Integer Random.Range excludes its max. With 40 steps left the branch gets 8
					// to 19; with 3 or fewer left it gets 0 and keeps only its start point.
					b1.count = Random.Range((int)(b.count*0.2f),(int)(b.count*0.5f));
					b1.startDistance = b.distance;
					b1.distance = b.distance;
					b.cptBeforeBranch = Random.Range(5,10);
					branches.Add(b1);
				}
				 
				branches[i] = b;
			}
		}

		int totVerts = 0;
		foreach (Branch b in branches) {
			totVerts += b.points.Count;
		}
		
		Vector3[] verts = new Vector3[totVerts*2];
		Vector2[] uvs1 = new Vector2[totVerts*2];
		Vector2[] uvs2 = new Vector2[totVerts*2];
		
		// A branch with n points yields n-1 quads of 6 indices each, hence total points minus
		// branch count. A single-point branch is skipped and adds none.
		int[] tris = new int[(totVerts-branches.Count)*6];
		
		int k = 0;
		int k1 = 0;
		for (int q=0; q<branches.Count; q++) {
			Branch b = branches[q];
			
			if (b.points.Count < 2) {
				continue;
			}
			
			// Mirrors the first point past the second so point 0 gets a direction. startDistance
			// is lowered by that same gap, so it equals b.startDistance at point 0 and b.distance
			// at the last point.
			Vector3 before = b.points[0]+b.points[0]-b.points[1];
			
			float startDistance = -(b.points[0]-b.points[1]).magnitude+b.startDistance;
			for (int i=0; i<b.points.Count; i++) {
				
				if (i != b.points.Count-1) {
					int j = k;
					// Joins this vertex pair (j, j+1) to the next pair (j+2, j+3).
					tris[k1++] = j;			
					tris[k1++] = j+3;		
					tris[k1++] = j+2;		
					tris[k1++] = j;		
					tris[k1++] = j+1;		
					tris[k1++] = j+3;
				}
				
				Vector3 p = b.points[i];
				
				uvs1[k] = new Vector2(0,0);
				Vector3 dir = before-p;
				startDistance += dir.magnitude;
				dir.Normalize();
				
				uvs2[k] = new Vector2(startDistance/b.distance,0);
				
				float width = Mathf.Lerp(startWidth,endWidth,startDistance/b.distance);
				
				// (-dir.y, dir.x) is perpendicular to the segment, so the two vertices sit width
				// units on either side of the point.
				verts[k] = new Vector3(p.x-dir.y*width, p.y+dir.x*width, 0);
				k++;

				uvs1[k] = new Vector2(1,0);
				
				uvs2[k] = new Vector2(startDistance/b.distance,0);
				verts[k] = new Vector3(p.x+dir.y*width, p.y-dir.x*width, 0);
				k++;
				
				before = p;
			}
		}
		
		Mesh m = new Mesh();
		m.vertices = verts;
		m.uv = uvs1;
		m.uv2 = uvs2;
		m.triangles = tris;
		m.RecalculateBounds();
		GetComponent<MeshFilter>().mesh = m;
		
	}
}
