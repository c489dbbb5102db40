/*
 * Fills the attached LightProbeGroup with probe positions. Outdoor mode lays a regular grid over
 * the BoxCollider. Indoor mode builds probes from the baked navmesh triangulation: it makes
 * triangle and edge lists, measures edge lengths and triangle areas, places probes at vertices,
 * along long edges and at the centres of large triangles at floor, ceiling and middle heights,
 * then removes duplicates and welds nearby points. Generate and GenerateGO both run Generator;
 * CleanDark instead filters already-baked probes by brightness. The private lists carry state from
 * one step to the next, are emptied at the start of each run, and must be filled in Generator's
 * order.
 */
#region using
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;
#endregion

[AddComponentMenu ("DraveTec/Light Probes Generator")]
[RequireComponent(typeof(LightProbeGroup))]
[RequireComponent(typeof(BoxCollider))]
[ExecuteInEditMode]
public class LightProbeFromNavmesh : MonoBehaviour
{
	#region variables
	public enum _GenerationType
	{
		Outdoor,
		Indoor
	}
	public _GenerationType GeneratorType = _GenerationType.Indoor;

	public bool GenerateMiddle = false;

	[Header("Generation layers:")]
	public bool GenerateFloor = true;
	public bool GenerateCelling = true;

	[Header("Generate Probes in:")]
	public bool Corners = true;
	public bool LongEdges = true;
	public bool BigPolygons = true;

	[Header("Generation parameters:")]

	[Range(0f,10f)]
	[Space(10f)]
	public float FloorLevel = 0.1f;

	[Range(0.5f,10f)]
	public float CellingLevel = 3f;

	[Range(1f,10f)]
	public float EdgeSplitThreshold = 8f;

	[Range(1f,100f)]
	public float PolysSplitTreshold = 2f;

	[Range(0f,50f)]
	public float WeldingDistance = 1f;
	[Range(0f,0.1f)]
	[Space(10f)]
	public float CleanupTreshold = 0.05f;

	private List<Vector3> Vertices = new List<Vector3>();
	/// <summary>
	/// Each entry holds the three navmesh vertex indices of one triangle, stored as floats.
	/// </summary>
	private List<Vector3> Indexes = new List<Vector3>();
	/// <summary>
	/// Vertex-index pairs, three per triangle. After SortEdges the smaller index comes first, so an
	/// edge shared by two triangles appears as two equal entries.
	/// </summary>
	private List<Vector2> Edges = new List<Vector2>();
	/// <summary>
	/// Parallel to Edges after duplicate removal, and PolygonSize is parallel to Indexes; the probe
	/// steps rely on matching positions in these lists.
	/// </summary>
	private List<float> EdgesLength = new List<float>();
	private List<float> PolygonSize = new List<float>();

	/// <summary>
	/// Raw candidate positions. WeldedProbes holds the final result and is also filled directly by
	/// Outdoor mode and by CleanDark.
	/// </summary>
	private List<Vector3> Probe = new List<Vector3>();
	private List<Vector3> WeldedProbes = new List<Vector3>();

	/// <summary>
	/// Lower X/Z corner of the Outdoor grid, set in GenerateOutdoor and read by
	/// GenerateProbesArray.
	/// </summary>
	private float minX;
	private float minZ;

	private BoxCollider boxCollider;
	private Vector3 FloorVector;
	private Vector3 CellingVector;

	LightProbeGroup Probes;
	NavMeshTriangulation Tris;

	private int _ProbesCount = 0;
	public int ProbesCount { get { return _ProbesCount; } }
	#endregion variables

	/// <summary>
	/// Every object tagged SpawnPoint in the scene is destroyed first. The new points are named
	/// from Point_100 upward. In Indoor mode this path does not update the LightProbeGroup.
	/// </summary>
	public void GenerateGO() 
	{
		GameObject[] SpawnPoints = GameObject.FindGameObjectsWithTag("SpawnPoint");

		foreach (GameObject spawnpoint in SpawnPoints)
		{
			DestroyImmediate(spawnpoint);
		}

		// generate points
		Generator();

		// create spawnpoints

		for (int i = 0; i < WeldedProbes.Count; i++)
		{
			IconManager.AssignLabel(new GameObject("Point_" + (100 + i))
			{
				transform = { position = WeldedProbes[i] },
				tag = "SpawnPoint"
			});
		}
	}

	/// <summary>
	/// Each baked probe has 3 colour channels × 9 coefficients, and all 27 are summed. A probe is
	/// kept when the sum exceeds 3 × CleanupTreshold, which is 0.15 with the default 0.05. The kept
	/// positions replace the group's positions.
	/// </summary>
	public void CleanDark()
	{

		WeldedProbes.Clear();

		SphericalHarmonicsL2[] probes = LightmapSettings.lightProbes.bakedProbes;
		Vector3[] positions = LightmapSettings.lightProbes.positions;

		for (int i = 0; i < probes.Length; i++)
		{
			float total = 0;
			for (int v = 0; v < 3; v++)
			{
				for (int j = 0; j < 9; j++)
				{
					total += probes[i][v, j];
				}
			}

			if (total > CleanupTreshold * 3) 
			{
				WeldedProbes.Add(positions[i]);
			}
		}

		Probes = gameObject.GetComponent<LightProbeGroup>();
		Probes.probePositions = WeldedProbes.ToArray();

		_ProbesCount = WeldedProbes.Count;

	}

	private void GenerateOutdoor()
	{
		boxCollider = GetComponent<BoxCollider>();

		// Min picks the lower face even if the box size is negative. Probe positions are local to
		// this object, as Indoor's are.
		minX = Mathf.Min(boxCollider.center.x + boxCollider.size.x / 2, boxCollider.center.x - boxCollider.size.x / 2);
		minZ = Mathf.Min(boxCollider.center.z + boxCollider.size.z / 2, boxCollider.center.z - boxCollider.size.z / 2);

		// The cell count is floored, to no less than 1: size 20 with threshold 8 gives 2 cells of 10
		// each.
		int ix = Mathf.Max(1, (int)(boxCollider.size.x / EdgeSplitThreshold));
		int iz = Mathf.Max(1, (int)(boxCollider.size.z / EdgeSplitThreshold));

		float distancex = boxCollider.size.x / ix;
		float distancez = boxCollider.size.z / iz;

		if (GenerateFloor)
		{
			GenerateProbesArray(FloorLevel,ix,iz,distancex,distancez);
		}
		if (GenerateCelling)
		{
			GenerateProbesArray(CellingLevel, ix, iz, distancex, distancez);
		}
		if (GenerateMiddle)
		{
			// The middle layer sits halfway between the two levels: 1.55 with the defaults 0.1 and
			// 3.
			GenerateProbesArray(FloorLevel+(CellingLevel - FloorLevel)/2,ix,iz,distancex,distancez);
		}

		Probes = gameObject.GetComponent<LightProbeGroup>();
		Probes.probePositions = WeldedProbes.ToArray();
		_ProbesCount = WeldedProbes.Count;
	}

	/// <summary>
	/// Both loops include their upper bound, so each layer has (ix+1)·(iz+1) points covering both
	/// faces of the box. For example, ix 2 and iz 3 give 12 points.
	/// </summary>
	private void GenerateProbesArray(float yLevel,int ix,int iz,float distancex,float distancez)
	{
		for (int x = 0; x <= ix; x++)
		{
			for (int z = 0; z <= iz; z++)
			{
				WeldedProbes.Add(new Vector3(minX + x*distancex,yLevel,minZ + z*distancez));
			}
		}
	}

	//! Generate Probe positions
	public void Generate()
	{
		Generator();
		
		_ProbesCount = WeldedProbes.Count;
		Probes.probePositions = WeldedProbes.ToArray();
	}

	private void Generator()
	{
		ClearTemporaryArrays();

		if (GeneratorType == _GenerationType.Outdoor) 
		{
			GenerateOutdoor();
		}
		else
		{
			GetInitialData();

			FillVertexArray();
			FillTrianglesArray();
			FillEdgesArray();
			SortEdges();
			// Edges are sorted first so both copies of a shared edge are equal and can be removed
			// together. This happens before lengths are measured, so that EdgesLength lines up
			// with Edges.
			Utils.RemoveDuplicates(ref Edges);
			CalculateEdgesLebgth();
			CalculatePolygonArea();

			AddCornerProbes();
			AddLongEdgeProbes();
			AddBigPolygonProbes();

			Utils.RemoveDuplicates(ref Probe);

			// Pass 1 must run first: it seeds WeldedProbes with isolated probes, and pass 2 then
			// fills in one probe per cluster.
			WeldingPass1();
			WeldingPass2();
			Utils.RemoveDuplicates(ref WeldedProbes);
		}
	}

	/// <summary>
	/// Empties every working list so that a run never mixes with the previous run's data.
	/// </summary>
	private void ClearTemporaryArrays()
	{
		if (Vertices != null)
		{
			Vertices.Clear ();
		}

		if (Indexes != null)
		{
			Indexes.Clear ();
		}

		if (Edges != null)
		{
			Edges.Clear ();
		}

		if (EdgesLength != null)
		{
			EdgesLength.Clear ();
		}
		
		if (PolygonSize != null)
		{
			PolygonSize.Clear ();
		}

		if (Probe != null)
		{
			Probe.Clear ();
		}

		if (WeldedProbes != null)
		{
			WeldedProbes.Clear ();
		}
	}

	private void GetInitialData()
	{
		//Fill Navmesh related stuff
		Tris = NavMesh.CalculateTriangulation();
		Probes = gameObject.GetComponent<LightProbeGroup>();
		
		//Create initial floor related vector locations
		FloorVector = new Vector3(0, FloorLevel, 0);
		CellingVector = new Vector3(0, CellingLevel, 0);
		
	}

	private void FillVertexArray()
	{
		foreach (Vector3 vertex in Tris.vertices)        
		{
			Vertices.Add(vertex);
		}
	}

	/// <summary>
	/// The body advances i twice and the loop once, so each iteration reads one consecutive triple.
	/// For example, 6 indices are read at i = 0 and i = 3.
	/// </summary>
	private void FillTrianglesArray()
	{
		for (int i = 0; i < Tris.indices.Length; i++)        
		{
			int index1 = i;
			
			i++;
			int index2 = i;
			
			i++;
			int index3 = i;
			
			Indexes.Add(new Vector3(Tris.indices[index1], Tris.indices[index2], Tris.indices[index3]));
		}
	}

	/// <summary>
	/// Produces three edges per triangle, (a,b), (b,c) and (a,c), so a triangle (4,9,2) yields
	/// (4,9), (9,2) and (4,2).
	/// </summary>
	private void FillEdgesArray()
	{
		foreach (Vector3 index in Indexes)
		{
			Vector2 ix_x = new Vector2(index.x, index.y);
			Vector2 ix_y = new Vector2(index.y, index.z);
			Vector2 ix_z = new Vector2(index.x, index.z);
			
			Edges.Add(ix_x);
			Edges.Add(ix_y);
			Edges.Add(ix_z);
		}
	}

	/// <summary>
	/// Orders each pair, so (7,2) becomes (2,7).
	/// </summary>
	private void SortEdges()
	{
		for (int i = 0; i < Edges.Count; i++)        
		{
			Edges[i] = new Vector2(Mathf.Min(Edges[i].x, Edges[i].y), Mathf.Max(Edges[i].x, Edges[i].y));
		}
	}

	private void CalculateEdgesLebgth()
	{
		foreach (Vector2 edge in Edges)
		{
			Vector3 edgePoint1 = Vertices[(int)edge.x];
			Vector3 edgePoint2 = Vertices[(int)edge.y];
			
			EdgesLength.Add(Vector3.Distance(edgePoint1, edgePoint2));
		}
	}

	private void CalculatePolygonArea()
	{
		foreach (Vector3 index in Indexes)
		{
			Vector3 edgePoint1 = Vertices[(int)index.x];
			Vector3 edgePoint2 = Vertices[(int)index.y];
			Vector3 edgePoint3 = Vertices[(int)index.z];
			
			// The triangle's area is half the magnitude of the cross product. A right triangle
			// with legs 2 and 3 has area 3, which passes the default threshold of 2.
			Vector3 vectorMulti = Vector3.Cross(edgePoint1 - edgePoint2, edgePoint1 - edgePoint3);        
			
			PolygonSize.Add(vectorMulti.magnitude * 0.5f);
		}
	}

	private void AddCornerProbes()
	{
		if (Corners)        
		{
			foreach (Vector3 vertex in Vertices)            
			{
				// Subtracting this object's position makes the probe relative to it, and the level
				// vectors lift it. The middle probe is raised by (CellingLevel − FloorLevel)/2,
				// which is 1.45 with the defaults.
				Vector3 FloorCheck = vertex - transform.position + FloorVector;
				Vector3 CellingCheck = vertex - transform.position + CellingVector;     
				Vector3 MiddleCheck = (vertex - transform.position + ((CellingVector - FloorVector) / 2));

				if (GenerateFloor)
				{
					Probe.Add(FloorCheck);
				}
				
				if (GenerateCelling)
				{
					Probe.Add(CellingCheck);
				}

				if (GenerateMiddle)
				{
					Probe.Add(MiddleCheck);
				}

			}
		}
	}

	private void AddLongEdgeProbes()
	{
		if (LongEdges)        
		{
			for (int i = 0; i < EdgesLength.Count; i++)            
			{
				// take number of edge length/ edge split threshold
				int SplitsPerEdge = (int)(EdgesLength[i] / EdgeSplitThreshold);
				
				//if less than 2 - skip
				if (SplitsPerEdge >= 2)                
				{
					for (int j = 1; j <= SplitsPerEdge - 1; j++)                    
					{
						//take edge vertices
						Vector3 edgePoint1 = Vertices[(int)Edges[i].x];
						Vector3 edgePoint2 = Vertices[(int)Edges[i].y];
						//Split put probe on it's position + floor level.
						
						// Each axis is stepped from the first vertex toward the second, so the points stay
						// on the edge.
						float deltaX = edgePoint1.x + ((edgePoint2.x - edgePoint1.x) / SplitsPerEdge * j);
						float deltaY = edgePoint1.y + ((edgePoint2.y - edgePoint1.y) / SplitsPerEdge * j);
						float deltaZ = edgePoint1.z + ((edgePoint2.z - edgePoint1.z) / SplitsPerEdge * j);
						
						Vector3 edgeMiddle = new Vector3(deltaX, deltaY, deltaZ);
						
						Vector3 FloorCheck = edgeMiddle - transform.position + FloorVector;
						Vector3 CellingCheck = edgeMiddle - transform.position + CellingVector;
						Vector3 MiddleCheck = (edgeMiddle - transform.position + ((CellingVector - FloorVector) / 2));

						if (GenerateFloor)
						{
							Probe.Add(FloorCheck);
						}

						if (GenerateCelling)
						{
							Probe.Add(CellingCheck);
						}

						if (GenerateMiddle)
						{
							Probe.Add(MiddleCheck);
						}
						
					}
				}
			}
		}
	}

	private void AddBigPolygonProbes()
	{
		if (BigPolygons)
		{
			//go thru all polygons
			for (int i = 0; i < Indexes.Count; i++)
			{
				//if polysize bigger than treshold
				if (PolygonSize[i] > PolysSplitTreshold)
				{
					// Get angles vectors (A between B and C, and A between C and B) and then its intersection

					Vector3 Pa = Vertices[(int)Indexes[i].x];
					Vector3 Pb = Vertices[(int)Indexes[i].y];
					Vector3 Pc = Vertices[(int)Indexes[i].z];

					Vector3 BA = Pb - Pa;
					Vector3 CA = Pc - Pa;
					Vector3 AdirSum = (BA.normalized + CA.normalized);

					Vector3 AB = Pa - Pb;
					Vector3 CB = Pc - Pb;
					Vector3 BdirSum = (AB.normalized + CB.normalized);

					Vector3 polyMiddle = LineLineIntersection(Pa, AdirSum, Pb, BdirSum); 

					Vector3 FloorCheck = polyMiddle - transform.position + FloorVector;
					Vector3 CellingCheck = polyMiddle - transform.position + CellingVector;
					Vector3 MiddleCheck = (polyMiddle - transform.position + ((CellingVector - FloorVector) / 2));

					if (GenerateFloor)
					{
						Probe.Add(FloorCheck);
					}

					if (GenerateCelling)
					{
						Probe.Add(CellingCheck);
					}

					if (GenerateMiddle)
					{
						Probe.Add(MiddleCheck);
					}
					
				}
			}
		}
	}

	/// <summary>
	/// Both directions are normalised, then the dominant component of their cross product picks the
	/// coordinate plane for a 2D solve; using the largest component keeps the divisor as large as
	/// possible. A triangle with nonzero area never has parallel bisectors, so the divisor is not
	/// zero there.
	/// </summary>
	protected Vector3 LineLineIntersection(Vector3 originD, Vector3 directionD, Vector3 originE, Vector3 directionE) 
	{
		directionD.Normalize();
		directionE.Normalize();

		Vector3 cross = Vector3.Cross(directionD, directionE);
		Vector3 diff = originD - originE;

		float dz_cx = Mathf.Abs(cross.x);
		float dz_cy = Mathf.Abs(cross.y);
		float dz_cz = Mathf.Abs(cross.z);

		float s;

		if (dz_cz > dz_cx && dz_cz > dz_cy) 
		{
			s = (diff.x * directionE.y - diff.y * directionE.x) / cross.z;
		} 
		else if (dz_cx > dz_cy) 
		{
			s = (diff.y * directionE.z - diff.z * directionE.y) / cross.x;
		} 
		else 
		{
			s = (diff.z * directionE.x - diff.x * directionE.z) / cross.y;
		}
		
		return originD - s * directionD;
	}

	/// <summary>
	/// A probe is kept only if no other distinct probe lies within WeldingDistance. A whole cluster
	/// is therefore dropped: two points 0.5 apart are both rejected when the distance is 1.
	/// </summary>
	private void WeldingPass1()
	{

		for (int i = 0; i < Probe.Count; i++)        
		{
			bool isWelded = true;
			
			for (int j = 0; j < Probe.Count; j++)
			{
				isWelded &= Vector3.Distance(Probe[i], Probe[j]) >= WeldingDistance || Probe[i] == Probe[j];
			}

			if (isWelded)            
			{
				WeldedProbes.Add(Probe[i]);			                       
			}
		}
	}

	/// <summary>
	/// Every raw probe is re-checked against the growing welded list. In a cluster the first probe
	/// in Probe order is added and the later neighbours are rejected. For example, pass 1 drops A
	/// and B, 0.5 apart; here A is added and B is then refused because it is near A.
	/// </summary>
	private void WeldingPass2()
	{
		for (int i = 0; i < Probe.Count; i++)
		{
			bool isWelded = true;
			
			for (int j = 0; j < WeldedProbes.Count; j++)
			{
				isWelded &= Vector3.Distance(Probe[i], WeldedProbes[j]) >= WeldingDistance || Probe[i] == WeldedProbes[j];
			}

			if (isWelded && !WeldedProbes.Contains(Probe[i]))            
			{
				WeldedProbes.Add(Probe[i]);			                       
			}
		}
	}

	/// <summary>
	/// Keeps only the probes whose sphere of radius CleanupTreshold overlaps no collider, and
	/// replaces WeldedProbes with a new list.
	/// </summary>
	private void Cleanup()
	{
		List<Vector3> CleanProbes = new List<Vector3>();
		
		foreach (Vector3 probe in WeldedProbes)        
		{
			Collider[] colliders = Physics.OverlapSphere(probe, CleanupTreshold);
			
			if (colliders.Length == 0)            
			{
				CleanProbes.Add(probe);			                       
			}
		}
		
		WeldedProbes = CleanProbes;
	}
}
