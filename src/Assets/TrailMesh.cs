/*
 * Builds mesh arrays for a player's trail: vertices, normals, UVs, triangle indices and colours,
 * all filled once in the constructor. Points come from m_Player.Trails as 2D segments whose second
 * coordinate becomes world Z, with height on Y. TrailGeometry must run first: it emits a wall quad
 * for each finished segment and for two pieces of the head segment. It then leaves the next free
 * vertex and index slots in m_PvOffset and m_PiOffset, where BowGeometry appends its curved front
 * piece. Every point is written as a floor/top vertex pair.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets
{
	public class TrailMesh
	{
		private enum MeshColourType
		{
			E_COLOUR_TRAIL,
			E_COLOUR_BRIGHT,
			E_COLOUR_CYCLE
		}

		/// <summary>
		/// World length covered by one texture repeat along U; the bow also passes it as its
		/// segment length, so the bow's U equals t.
		/// </summary>
		private const float s_DecalWidth = 20f;
		/// <summary>
		/// Pull-back unit for the bow; a head segment shorter than twice this uses half its own
		/// length instead.
		/// </summary>
		private const float s_BowLenght = 6f;
		private const float s_BowDist1 = 0.4f;
		private const float s_BowDist2 = 0.85f;
		private const float s_BowDist3 = 2f;
		private readonly PlayerMoto m_Player;
		/// <summary>
		/// Next free slot in Triangles, set by TrailGeometry and continued by BowGeometry.
		/// </summary>
		private int m_PiOffset;
		/// <summary>
		/// Next free slot in Vertices, handed over the same way.
		/// </summary>
		private int m_PvOffset;
		public Vector3[] Vertices;
		public readonly Vector3[] Normals;
		public readonly Vector2[] Uv;
		public readonly int[] Triangles;
		public readonly Color[] Colors;
		/// <summary>
		/// Side normals; StoreVertex picks index 0 for segments with zero X direction and index 2
		/// otherwise.
		/// </summary>
		private readonly Vector3[] s_NormalsC = {
			new Vector3(1, 0, 0),
			new Vector3(-1, 0, 0),
			new Vector3(0, 0, 1),
			new Vector3(0, 0, -1)
		};

		public TrailMesh(PlayerMoto player)
		{
			m_Player = player;

			int trailOffset = player.TrailOffset;
			// Upper bounds: a finished segment emits two or four vertices, each head piece four,
			// the bow eleven pairs (22); indices take six per quad.
			int vertexSize = trailOffset * 4 + 8 + 22;
			int iSize = trailOffset * 6 + 12 + 66;
			Vertices = new Vector3[vertexSize];
			Normals = new Vector3[vertexSize];
			Uv = new Vector2[vertexSize];
			Triangles = new int[iSize];
			Colors = new Color[vertexSize];
			TrailGeometry();
			BowGeometry();
		}

		/// <summary>
		/// Unit direction for m_Player.Direction 0..3 in segment X/Y: (0,-1), (-1,0), (0,1), (1,0).
		/// </summary>
		private static readonly float[] s_DirsX = {0, -1, 0, 1};
		private static readonly float[] s_DirsY = {-1, 0, 1, 0};
		/// <summary>
		/// Pull-back multiples of the bow distance, indexed by the dist argument of
		/// GetSegmentEndX/Y: 0 gives 0.85, 1 gives 2, 2 gives 0.4, 3 gives none.
		/// </summary>
		private static readonly float[] s_Dists = {s_BowDist2, s_BowDist3, s_BowDist1, 0.0f};

		private void DublicateForNormals(int Size)
		{
			for (int i = 0; i < Size; ++i)
			{
				Vertices[Size + i] = Vertices[i];
				Normals[Size + i] = Normals[i] * -1;
				Uv[Size + i] = Uv[i];
				Triangles[Size + i] = Triangles[i] + Size;
				Colors[Size + i] = Colors[i];
			}
		}

		/// <summary>
		/// Appends the bow on a short segment from the dist 0 point to the dist 2 point, that is
		/// from 0.85 to 0.4 bow distances behind the head end. It samples t = 0, 0.1 … 0.9, then a
		/// closing pair at t 1.
		/// </summary>
		private void BowGeometry()
		{
			Segment S = new Segment();
			int i;
			float h = m_Player.TrailHeight;
			int HIter = m_PiOffset;
			S.VecStart[0] = GetSegmentEndX(0);
			S.VecStart[1] = GetSegmentEndY(0);
			S.VecDirection[0] = GetSegmentEndX(2) - S.VecStart[0];
			S.VecDirection[1] = GetSegmentEndY(2) - S.VecStart[1];
			for (i = 0; i < 10; ++i)
			{
				// The top follows a quarter circle clamped at 0.3, and the floor lifts linearly
				// after t 0.6; e.g. t 0.9 gives top sqrt(0.19) ≈ 0.44h and floor 0.15h.
				float t = i*1.0f/10;
				float hf = Mathf.Sqrt(1.0f - t*t);
				float hb = t < 0.6f ? 0 : 0.5f*(t - 0.6f);
				if (hf < 0.3f) hf = 0.3f;
				StoreVertex(m_PvOffset, S, t, hb*h, hf*h, s_DecalWidth, 0);
				StoreColor(m_PvOffset, MeshColourType.E_COLOUR_BRIGHT);
				m_PvOffset += 2;
				// A quad needs the previous pair too, so the first pair only opens the strip.
				if (i > 0)
				{
					StoreIndices(HIter, m_PvOffset - 4);
					HIter += 6;
				}
			}
			// Closing pair at t 1, floor 0.2h and top 0.3h, coloured with the player's diffuse
			// colour instead of white.
			StoreVertex(m_PvOffset, S, 1f, 0.2f*h, 0.3f*h, s_DecalWidth, 0);
			StoreColor(m_PvOffset, MeshColourType.E_COLOUR_CYCLE);
			m_PvOffset += 2;
			StoreIndices(HIter, m_PvOffset - 4);
			m_PiOffset = HIter;
		}

		/// <summary>
		/// Requires Trails to hold at least TrailOffset + 1 segments; index TrailOffset is the head
		/// segment. Finished segments are walked in order, with totalLength accumulating so U
		/// continues across them.
		/// </summary>
		private void TrailGeometry()
		{
			int iter;
			int indIter = 0;
			int VIter = 0;
			int trailOffset = m_Player.TrailOffset;
			List<Segment> trails = m_Player.Trails;
			float h = m_Player.TrailHeight;
			float totalLength = 0;
			float sSize;
			Segment s = new Segment();
			for (iter = 0; iter < trailOffset; ++iter)
			{
				sSize = trails[iter].Length();
				// CmpDir is false only when both segments have zero X direction and one has
				// non-zero Y, i.e. two Y-axis segments in a row; then the previous end pair is
				// reused as this quad's start.
				if ((iter == 0) || CmpDir(trails[iter - 1], trails[iter]))
				{
					StoreVertex(VIter, trails[iter], 0f, 0f, h, sSize, totalLength);
					StoreColor(VIter, MeshColourType.E_COLOUR_TRAIL);
					VIter += 2;
				}
				StoreVertex(VIter, trails[iter], 1f, 0f, h, sSize, totalLength);
				StoreColor(VIter, MeshColourType.E_COLOUR_TRAIL);
				VIter += 2;
				StoreIndices(indIter, VIter - 4);
				indIter += 6;
				totalLength += sSize;
			}
			// The head is split in two: first up to the dist 1 point, 2 bow distances back (for a
			// head shorter than 12 that is its full length), then on to the dist 0 point, where
			// the bow begins.
			s.VecStart[0] = trails[trailOffset].VecStart[0];
			s.VecStart[1] = trails[trailOffset].VecStart[1];
			s.VecDirection[0] = GetSegmentEndX(1) - s.VecStart[0];
			s.VecDirection[1] = GetSegmentEndY(1) - s.VecStart[1];
			sSize = s.Length();
			StoreVertex(VIter, s, 0f, 0f, h, sSize, totalLength);
			StoreColor(VIter, MeshColourType.E_COLOUR_TRAIL);
			VIter += 2;
			StoreVertex(VIter, s, 1f, 0f, h, sSize, totalLength);
			StoreColor(VIter, MeshColourType.E_COLOUR_TRAIL);
			VIter += 2;
			StoreIndices(indIter, VIter - 4);
			indIter += 6;
			totalLength += sSize;
			s.VecStart[0] += s.VecDirection[0];
			s.VecStart[1] += s.VecDirection[1];
			s.VecDirection[0] = GetSegmentEndX(0) - s.VecStart[0];
			s.VecDirection[1] = GetSegmentEndY(0) - s.VecStart[1];
			sSize = s.Length();
			StoreVertex(VIter, s, 0f, 0f, h, sSize, totalLength);
			StoreColor(VIter, MeshColourType.E_COLOUR_TRAIL);
			VIter += 2;
			// This far pair is coloured bright, matching the bow's first pair at the same point.
			StoreVertex(VIter, s, 1.0f, 0.0f, h, sSize, totalLength);
			StoreColor(VIter, MeshColourType.E_COLOUR_BRIGHT);
			VIter += 2;
			StoreIndices(indIter, VIter - 4);
			indIter += 6;
			m_PiOffset = indIter;
			m_PvOffset = VIter;
		}

		/// <summary>
		/// Gives both vertices of a pair one colour from a four-float RGBA array: the player's
		/// alpha colour for trail, opaque white for bright, the player's diffuse colour for cycle.
		/// </summary>
		private void StoreColor(int offset, MeshColourType colourType)
		{

			float[] brightAlpha = { 1f, 1f, 1f, 1f };
			float[] colorAlphaBlend = new float[ 4 ];


			switch (colourType)
			{
				case MeshColourType.E_COLOUR_TRAIL:
					colorAlphaBlend = m_Player.GetColorAlpha();
					break;
				case MeshColourType.E_COLOUR_BRIGHT:
					colorAlphaBlend = brightAlpha;
					break;
				case MeshColourType.E_COLOUR_CYCLE:
					colorAlphaBlend = m_Player.GetColorDiffuse();
					break;
			}

			Colors[offset] = new Color(colorAlphaBlend[ 0 ], colorAlphaBlend[ 1 ], colorAlphaBlend[ 2 ], colorAlphaBlend[ 3 ]);
			Colors[offset + 1] = new Color(colorAlphaBlend[ 0 ], colorAlphaBlend[ 1 ], colorAlphaBlend[ 2 ], colorAlphaBlend[ 3 ]);
		}

		/// <summary>
		/// Returns the head segment's end Y, moved back by s_Dists[dist]·sDist when the current
		/// direction has a Y component. sDist is half the head's length when that is under 12, else
		/// 6. Example: length 8, dist 0 and direction (0,1) give end Y minus 0.85·4 = 3.4.
		/// </summary>
		private float GetSegmentEndY(int dist)
		{
			float ret;
			int direction = m_Player.Direction;
			int trailOffset = m_Player.TrailOffset;
			List<Segment> trails = m_Player.Trails;
			if (s_DirsY[direction] == 0.0f)
			{
				ret = trails[trailOffset].VecStart[1] + trails[trailOffset].VecDirection[1];
			}
			else
			{
				float sSize = trails[trailOffset].Length();
				float sDist = sSize < s_BowLenght*2 ? sSize/2 : s_BowLenght;
				ret = trails[trailOffset].VecStart[1] + trails[trailOffset].VecDirection[1] - s_Dists[dist]*sDist*s_DirsY[direction];
			}
			return ret;
		}

		/// <summary>
		/// Same as GetSegmentEndY for the X coordinate, using s_DirsX.
		/// </summary>
		private float GetSegmentEndX(int dist)
		{
			float ret;
			int direction = m_Player.Direction;
			int trailOffset = m_Player.TrailOffset;
			List<Segment> trails = m_Player.Trails;
			if (s_DirsX[direction] == 0.0f)
			{
				ret = trails[trailOffset].VecStart[0] + trails[trailOffset].VecDirection[0];
			}
			else
			{
				float sSize = trails[trailOffset].Length();
				float sDist = sSize < s_BowLenght*2 ? sSize/2 : s_BowLenght;
				ret = trails[trailOffset].VecStart[0] + trails[trailOffset].VecDirection[0] - s_Dists[dist]*sDist*s_DirsX[direction];
			}
			return ret;
		}

		private bool CmpDir(Segment s1, Segment s2)
		{
			return (s1.VecDirection[0] != 0) || (s2.VecDirection[0] != 0) || ((s1.VecDirection[1] == 0) && (s2.VecDirection[1] == 0));
		}

		/// <summary>
		/// Writes two triangles for the quad whose pairs start at vertexOffset and vertexOffset + 2
		/// (floor, top, floor, top). Row 1 reverses row 0's winding. The row is chosen from the two
		/// floor vertices: by component 1 when their X matches, otherwise row 1 when X increases.
		/// </summary>
		private void StoreIndices(int indexOffset, int vertexOffset)
		{
			short[,] ind = {{0, 2, 1, 2, 3, 1}, {0, 1, 2, 1, 3, 2}};
			int i;
			int diri;

			if (Vertices[vertexOffset][0] == Vertices[vertexOffset + 2][0])
			{
				diri = ((Vertices[vertexOffset][1] <= Vertices[vertexOffset + 2][1]) ? 0 : 1);
			}
			else
			{
				diri = ((Vertices[vertexOffset][0] < Vertices[vertexOffset + 2][0]) ? 1 : 0);
			}
			for (i = 0; i < 6; ++i)
			{
				Triangles[indexOffset + i] = (short)(ind[diri, i] + vertexOffset);
			}
		}

		/// <summary>
		/// Writes the floor/top pair at parameter t along s: segment X/Y map to world X/Z, and
		/// fFloor/fTop to Y, with V 0 below and 1 on top. U is the fractional repeat reached by
		/// fTotalLength plus t·fSegLength/20; e.g. total 50 gives 0.5, and t 1 on a 10-long segment
		/// gives U 1.0.
		/// </summary>
		private void StoreVertex(int offset, Segment s, float t, float fFloor, float fTop, float fSegLength, float fTotalLength)
		{
			int i = ((s.VecDirection[0] == 0) ? 0 : 2);
			float decalDown = fTotalLength/s_DecalWidth - Mathf.Floor(fTotalLength/s_DecalWidth);
			Vector3 v = new Vector3(s.VecStart[0] + t*s.VecDirection[0], fFloor, s.VecStart[1] + t*s.VecDirection[1]);

			Uv[offset] = new Vector2(decalDown + t*fSegLength/s_DecalWidth, 0);
			Vertices[offset] = v;
			Normals[offset] = s_NormalsC[i];

			v[1] = fTop;
			Uv[offset + 1] = new Vector2(decalDown + t*fSegLength/s_DecalWidth, 1);
			Vertices[offset + 1] = v;
			Normals[offset + 1] = s_NormalsC[i];
		}
	}
}
