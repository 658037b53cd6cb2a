/*
 * Builds a flat, filled mesh at startup from a fixed outline of 2D points and renders it on this
 * object with an assigned material. Start passes the outline to Triangulator for triangle indices,
 * lifts each point to a 3D vertex at z = 0, and reuses the same points as UV coordinates. It then
 * attaches a MeshRenderer and a MeshFilter to show the result. Nothing runs after Start, so the
 * mesh is built once per component instance.
 */
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine;

public class PolygonTester : MonoBehaviour
{
    /// <summary>
    /// Material given to the added MeshRenderer, set in the Inspector; if left empty the renderer
    /// receives no material.
    /// </summary>
    public Material m_mat;

	// Use this for initialization
	void Start () {
        // Outline points in order around the shape, with every x and y between 0 and 1, which lets
        // the same array serve as UVs below. The order of the points defines the polygon's edges,
        // so reordering or inserting a point changes the shape that gets filled.
        Vector2[] vectors =
{
new Vector2(0.087f, 0.914f),
new Vector2(0.098f, 0.919f),
new Vector2(0.112f, 0.924f),
new Vector2(0.124f, 0.926f),
new Vector2(0.141f, 0.930f),
new Vector2(0.157f, 0.931f),
new Vector2(0.178f, 0.937f),
new Vector2(0.206f, 0.938f),
new Vector2(0.227f, 0.942f),
new Vector2(0.247f, 0.942f),
new Vector2(0.261f, 0.937f),
new Vector2(0.264f, 0.923f),
new Vector2(0.260f, 0.911f),
new Vector2(0.251f, 0.902f),
new Vector2(0.244f, 0.885f),
new Vector2(0.243f, 0.869f),
new Vector2(0.250f, 0.857f),
new Vector2(0.258f, 0.845f),
new Vector2(0.277f, 0.839f),
new Vector2(0.292f, 0.830f),
new Vector2(0.312f, 0.830f),
new Vector2(0.336f, 0.828f),
new Vector2(0.357f, 0.832f),
new Vector2(0.372f, 0.840f),
new Vector2(0.383f, 0.848f),
new Vector2(0.391f, 0.863f),
new Vector2(0.389f, 0.882f),
new Vector2(0.383f, 0.896f),
new Vector2(0.378f, 0.914f),
new Vector2(0.374f, 0.932f),
new Vector2(0.383f, 0.939f),
new Vector2(0.401f, 0.942f),
new Vector2(0.418f, 0.943f),
new Vector2(0.436f, 0.942f),
new Vector2(0.453f, 0.940f),
new Vector2(0.469f, 0.935f),
new Vector2(0.491f, 0.934f),
new Vector2(0.505f, 0.928f),
new Vector2(0.526f, 0.924f),
new Vector2(0.539f, 0.923f),
new Vector2(0.551f, 0.913f),
new Vector2(0.544f, 0.905f),
new Vector2(0.541f, 0.891f),
new Vector2(0.535f, 0.876f),
new Vector2(0.532f, 0.859f),
new Vector2(0.527f, 0.847f),
new Vector2(0.522f, 0.836f),
new Vector2(0.522f, 0.823f),
new Vector2(0.520f, 0.801f),
new Vector2(0.520f, 0.790f),
new Vector2(0.521f, 0.774f),
new Vector2(0.522f, 0.762f),
new Vector2(0.526f, 0.750f),
new Vector2(0.534f, 0.740f),
new Vector2(0.548f, 0.737f),
new Vector2(0.566f, 0.743f),
new Vector2(0.586f, 0.751f),
new Vector2(0.603f, 0.751f),
new Vector2(0.615f, 0.742f),
new Vector2(0.620f, 0.733f),
new Vector2(0.631f, 0.711f),
new Vector2(0.630f, 0.690f),
new Vector2(0.630f, 0.669f),
new Vector2(0.630f, 0.655f),
new Vector2(0.628f, 0.646f),
new Vector2(0.625f, 0.637f),
new Vector2(0.613f, 0.628f),
new Vector2(0.605f, 0.622f),
new Vector2(0.592f, 0.617f),
new Vector2(0.579f, 0.622f),
new Vector2(0.570f, 0.627f),
new Vector2(0.560f, 0.635f),
new Vector2(0.548f, 0.637f),
new Vector2(0.535f, 0.637f),
new Vector2(0.532f, 0.624f),
new Vector2(0.523f, 0.613f),
new Vector2(0.523f, 0.598f),
new Vector2(0.523f, 0.583f),
new Vector2(0.525f, 0.566f),
new Vector2(0.530f, 0.537f),
new Vector2(0.531f, 0.520f),
new Vector2(0.533f, 0.502f),
new Vector2(0.540f, 0.481f),
new Vector2(0.546f, 0.466f),
new Vector2(0.550f, 0.453f),
new Vector2(0.530f, 0.448f),
new Vector2(0.514f, 0.441f),
new Vector2(0.501f, 0.437f),
new Vector2(0.486f, 0.434f),
new Vector2(0.463f, 0.431f),
new Vector2(0.436f, 0.43f),
new Vector2(0.412f, 0.426f),
new Vector2(0.390f, 0.424f),
new Vector2(0.378f, 0.429f),
new Vector2(0.369f, 0.437f),
new Vector2(0.367f, 0.449f),
new Vector2(0.375f, 0.458f),
new Vector2(0.379f, 0.469f),
new Vector2(0.386f, 0.482f),
new Vector2(0.389f, 0.492f),
new Vector2(0.387f, 0.507f),
new Vector2(0.379f, 0.513f),
new Vector2(0.367f, 0.526f),
new Vector2(0.347f, 0.531f),
new Vector2(0.319f, 0.535f),
new Vector2(0.291f, 0.534f),
new Vector2(0.268f, 0.529f),
new Vector2(0.257f, 0.521f),
new Vector2(0.250f, 0.506f),
new Vector2(0.248f, 0.489f),
new Vector2(0.256f, 0.469f),
new Vector2(0.268f, 0.456f),
new Vector2(0.270f, 0.444f),
new Vector2(0.262f, 0.434f),
new Vector2(0.245f, 0.430f),
new Vector2(0.223f, 0.423f),
new Vector2(0.205f, 0.428f),
new Vector2(0.180f, 0.428f),
new Vector2(0.161f, 0.432f),
new Vector2(0.142f, 0.437f),
new Vector2(0.122f, 0.439f),
new Vector2(0.105f, 0.443f),
new Vector2(0.091f, 0.454f),
new Vector2(0.094f, 0.466f),
new Vector2(0.103f, 0.482f),
new Vector2(0.107f, 0.496f),
new Vector2(0.107f, 0.510f),
new Vector2(0.113f, 0.527f),
new Vector2(0.113f, 0.541f),
new Vector2(0.117f, 0.560f),
new Vector2(0.120f, 0.578f),
new Vector2(0.119f, 0.594f),
new Vector2(0.115f, 0.611f),
new Vector2(0.109f, 0.625f),
new Vector2(0.096f, 0.632f),
new Vector2(0.073f, 0.638f),
new Vector2(0.059f, 0.626f),
new Vector2(0.024f, 0.620f),
new Vector2(0.015f, 0.631f),
new Vector2(0.008f, 0.643f),
new Vector2(0.007f, 0.662f),
new Vector2(0.005f, 0.677f),
new Vector2(0.005f, 0.692f),
new Vector2(0.007f, 0.710f),
new Vector2(0.013f, 0.726f),
new Vector2(0.031f, 0.745f),
new Vector2(0.055f, 0.748f),
new Vector2(0.068f, 0.741f),
new Vector2(0.085f, 0.734f),
new Vector2(0.102f, 0.728f),
new Vector2(0.112f, 0.739f),
new Vector2(0.113f, 0.752f),
new Vector2(0.117f, 0.771f),
new Vector2(0.117f, 0.786f),
new Vector2(0.121f, 0.804f),
new Vector2(0.114f, 0.822f),
new Vector2(0.112f, 0.840f),
new Vector2(0.108f, 0.857f),
new Vector2(0.104f, 0.872f),
new Vector2(0.098f, 0.891f),
};
        
        // The triangulator receives the outline and its result is used directly as indices into
        // this same array, three per triangle.
        Triangulator tr = new Triangulator(vectors);
        int[] indices = tr.Triangulate();

        // One vertex per outline point at the same index, so index j in the triangle list still
        // refers to point j and the indices stay valid.
        Vector3[] vertices = new Vector3[vectors.Length];
        for (int j = 0; j < vertices.Length; j++)
        {
            // z is fixed at 0, so the whole mesh lies in the object's local XY plane.
            vertices[j] = new Vector3(vectors[j].x, vectors[j].y, 0);
        }

        Mesh msh = new Mesh();
        // Vertices are assigned before triangles because Unity checks triangle indices against the
        // mesh's current vertex count when triangles are set.
        msh.vertices = vertices;
        msh.triangles = indices;
        // UV j equals position j, so a texture is laid over the shape as if the unit square of the
        // texture covered the local XY plane; this works without tiling because the points stay
        // within 0..1.
        msh.uv = vectors;
        // Normals are derived from the triangles; with every vertex at z = 0 they are
        // perpendicular to the plane, their direction set by the triangle winding.
        msh.RecalculateNormals();
        // Bounds are recomputed from the new vertices so that culling matches the area actually
        // drawn.
        msh.RecalculateBounds();

        // Set up game object with mesh;
        gameObject.AddComponent(typeof(MeshRenderer));

        // The cast yields the added MeshFilter so its mesh can be set on the next line.
        MeshFilter filter = gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
        filter.mesh = msh;

        // UV가 사용되지 않는 경우에는 쉐이더에서 에러가 나니 텍스처를 입혀줄 수 없다.
        gameObject.GetComponent<MeshRenderer>().material = m_mat;
    }
}
