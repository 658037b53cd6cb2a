using System.Collections.Generic;
using UnityEngine;

// Splits a simple polygon (convex or concave) into n - 2 triangles by cutting off ears.
// The triangles wind clockwise, the front face of a Unity mesh.
public class Triangulator
{
	private Vector2[] m_points;

	public Triangulator(Vector2[] points)
	{
		m_points = points;
	}

	public int[] Triangulate()
	{
		List<int> lstIndices = new List<int>();
		int n = m_points.Length;

		// Walk the outline counterclockwise.
		float fArea = 0f;
		for (int i = 0; i < n; i++)
		{
			Vector2 a = m_points[i];
			Vector2 b = m_points[(i + 1) % n];
			fArea += a.x * b.y - b.x * a.y;
		}

		List<int> lstV = new List<int>();
		for (int i = 0; i < n; i++)
			lstV.Add(fArea > 0f ? i : n - 1 - i);

		int nCur = 0;
		int nFail = 0;
		while (lstV.Count > 3)
		{
			int nCount = lstV.Count;
			int nPrev = (nCur + nCount - 1) % nCount;
			int nNext = (nCur + 1) % nCount;

			// A full round without an ear (points in a line): cut this one anyway.
			if (IsEar(lstV, nPrev, nCur, nNext) || nFail >= nCount)
			{
				lstIndices.Add(lstV[nNext]);
				lstIndices.Add(lstV[nCur]);
				lstIndices.Add(lstV[nPrev]);
				lstV.RemoveAt(nCur);
				nCur = nPrev < nCur ? nPrev : nPrev - 1;
				nFail = 0;
			}
			else
			{
				nCur = nNext;
				nFail++;
			}
		}

		if (lstV.Count == 3)
		{
			lstIndices.Add(lstV[2]);
			lstIndices.Add(lstV[1]);
			lstIndices.Add(lstV[0]);
		}

		return lstIndices.ToArray();
	}

	private bool IsEar(List<int> lstV, int nPrev, int nCur, int nNext)
	{
		Vector2 a = m_points[lstV[nPrev]];
		Vector2 b = m_points[lstV[nCur]];
		Vector2 c = m_points[lstV[nNext]];

		if (Cross(a, b, c) <= 0f)
			return false;

		for (int i = 0; i < lstV.Count; i++)
		{
			if (i == nPrev || i == nCur || i == nNext)
				continue;

			Vector2 p = m_points[lstV[i]];
			if (Cross(a, b, p) >= 0f && Cross(b, c, p) >= 0f && Cross(c, a, p) >= 0f)
				return false;
		}

		return true;
	}

	// (b - a) x (c - a): above 0 when a, b, c turn counterclockwise.
	private static float Cross(Vector2 a, Vector2 b, Vector2 c)
	{
		return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
	}
}
