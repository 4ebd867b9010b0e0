/*
 * A 2D segment kept in the X and Y of two Vector3s, so points are VecStart + t·VecDirection, with
 * t 0 at the start and 1 at the end. Intersect picks a parallel or crossing test from the dot of
 * this direction with CalcHelper.Orthogonal of the other's. It leaves the hit parameters in T1 for
 * this segment and T2 for S2.
 */
using UnityEngine;

public class Segment
{
	/// <summary>
	/// Set by FindT: true when the point lies more than 0.001 off the segment's line, which the
	/// parallel test treats as no overlap.
	/// </summary>
	private bool m_FindResult;
	public Vector3 VecStart = new Vector3();
	public Vector3 VecDirection = new Vector3();
	public float T1;
	public float T2;

	/// <summary>
	/// Uses homogeneous coordinates: crossing two points gives their line, and crossing two lines
	/// gives the meeting point, divided by its third component. Each parameter is solved on the
	/// segment's larger direction axis to avoid dividing by a small component. Parameters are not
	/// clamped, so a hit outside 0..1 is still returned.
	/// </summary>
	private Vector3 IntersectNonParallel(Segment S2)
	{
		Vector3 result = new Vector3();
		Vector3 p = new Vector3(VecStart[0], VecStart[1], 1f);
		Vector3 q = new Vector3(VecStart[0] + VecDirection[0], VecStart[1] + VecDirection[1], 1f);
		Vector3 line1 = Vector3.Cross(p, q);
		p = new Vector3(S2.VecStart[0], S2.VecStart[1], 1f);
		q = new Vector3(S2.VecStart[0] + S2.VecDirection[0], S2.VecStart[1] + S2.VecDirection[1], 1f);
		Vector3 line2 = Vector3.Cross(p, q);
		Vector3 point = Vector3.Cross(line1, line2);
		result[0] = point[0] / point[2];
		result[1] = point[1] / point[2];

		if (Mathf.Abs(VecDirection[0]) > Mathf.Abs(VecDirection[1]))
			T1 = (result[0] - VecStart[0]) / VecDirection[0];
		else
			T1 = (result[1] - VecStart[1]) / VecDirection[1];

		if (Mathf.Abs(S2.VecDirection[0]) > Mathf.Abs(S2.VecDirection[1]))
			T2 = (result[0] - S2.VecStart[0]) / S2.VecDirection[0];
		else
			T2 = (result[1] - S2.VecStart[1]) / S2.VecDirection[1];

		return result;
	}

	/// <summary>
	/// Returns Vector3.zero when the collinear segments do not overlap. Example: this runs from
	/// (0,0) by (10,0) and S2 from (4,0) by (3,0). This start lies at T2 −4/3, so it is outside S2.
	/// S2's start gives T1 0.4 and its end gives tEnd 0.7, so the nearer point, (4,0), is returned
	/// with T2 0.
	/// </summary>
	private Vector3 IntersectParallel(Segment S2)
	{
		T2 = FindT(S2, VecStart);
		if (m_FindResult)
			return Vector3.zero;
		if (T2 >= 0f && T2 <= 1f)
		{
			T1 = 0f;
			return VecStart;
		}

		T1 = FindT(this, S2.VecStart);
		if (m_FindResult)
			return Vector3.zero;
		if (T1 < 0f)
			return Vector3.zero;

		Vector3 end = S2.VecStart + S2.VecDirection;
		float tEnd = FindT(this, end);
		if (m_FindResult)
			return Vector3.zero;
		if (T1 > 1f && tEnd > 1f)
			return Vector3.zero;

		if (tEnd < T1)
		{
			T1 = tEnd;
			T2 = 1f;
			return end;
		}
		T2 = 0f;
		return S2.VecStart;
	}

	private float FindT(Segment S, Vector3 V)
	{
		m_FindResult = false;
		float t;
		if (Mathf.Abs(S.VecDirection[0]) > Mathf.Abs(S.VecDirection[1]))
		{
			t = (V[0] - S.VecStart[0]) / S.VecDirection[0];
			if (Mathf.Abs(V[1] - (S.VecStart[1] + t * S.VecDirection[1])) > 0.001f)
				m_FindResult = true;
		}
		else
		{
			t = (V[1] - S.VecStart[1]) / S.VecDirection[1];
			if (Mathf.Abs(V[0] - (S.VecStart[0] + t * S.VecDirection[0])) > 0.001f)
				m_FindResult = true;
		}
		return t;
	}

	public Vector3 Intersect(Segment S2)
	{
		Vector3 result;
		if (Mathf.Abs(Vector3.Dot(VecDirection, CalcHelper.Orthogonal(S2.VecDirection))) < 0.1)
		{
			result = IntersectParallel(S2);
			// A zero result means no overlap, so both parameters are reset.
			if (result == Vector3.zero)
			{
				T1 = 0f;
				T2 = 0f;
			}
		}
		else
		{
			result = IntersectNonParallel(S2);
		}
		return result;
	}

	public float Length()
	{
		return VecDirection.magnitude;
	}
}
