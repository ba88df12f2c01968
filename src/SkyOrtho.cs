/*
 * Builds and places an orthographic sky: a textured background quad and two parallax cloud layers.
 * create_background_mesh makes a quad facing -X whose proportions follow
 * m_SkyBackgroundTextureRect. create_cloud_mesh merges every CloudInfo of one layer into a single
 * mesh with one submesh per cloud material, and create_cloud_meshes adds three copies to tile that
 * layer. set_camera_settings moves the background with the camera and scrolls each layer at a
 * fraction of camera motion, wrapped by Mathf.Repeat so the tiles keep covering the view. Objects
 * are found by name ('background' or the layer's enum name), so each rebuild replaces the previous
 * one.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CloudInfo {
    public Vector3 position;
    public int id_material;
    public CloudLayerId layer;
}

public class SkyOrtho : MonoBehaviour
{
    public CloudLayerId m_EditionLayerId;
    public Texture m_filter;
    public Material m_SkyBackgroundMaterial = null;
    /// <summary>
    /// Pixel rectangle inside the background texture; it sets the background UVs, the
    /// width-to-height ratio of quads and tiles, and the cloud scale.
    /// </summary>
    public Rect m_SkyBackgroundTextureRect = new Rect();
    public GameObject m_back_object = null;
    public Material[] m_cloudMaterials = new Material[0];
    /// <summary>
    /// Each entry picks a cloud material by index and a layer; create_cloud_mesh skips entries that
    /// belong to other layers.
    /// </summary>
    public List<CloudInfo> m_cloudinfo = new List<CloudInfo>();
    /// <summary>
    /// Indexed by CloudLayerId cast to int, and filled by create_cloud_mesh; set_camera_settings
    /// reads slots 0 and 1.
    /// </summary>
    public GameObject[] m_LayerObjects = new GameObject[2];

    /// <summary>
    /// Twice the camera's maximum ortho size over the background texture height: MaxOrthoSize 5
    /// with a 1000-pixel texture gives 0.01.
    /// </summary>
    protected float Scale {
        get {
            return (2.0f * Cam.MaxOrthoSize / m_SkyBackgroundMaterial.mainTexture.height);
        }
    }

    protected CameraPlayer Cam {
        get {
            return Camera.main.gameObject.GetComponent<CameraPlayer>();
        }
    }

    public void create_background_mesh() {
        // Any object named 'background' is removed first; DestroyImmediate also works outside play
        // mode.
        GameObject b = GameObject.Find("background");
        if (b) {
            GameObject.DestroyImmediate(b);
        }
        GameObject bkgd = new GameObject("background");
        bkgd.transform.localPosition = Vector3.zero;
        bkgd.transform.localScale = new Vector3(1f, 1f, 1f);
        bkgd.transform.parent = this.transform;

        MeshRenderer meshr = bkgd.AddComponent<MeshRenderer>();
        MeshFilter meshf = bkgd.AddComponent<MeshFilter>();

        Vector3[] vertices = new Vector3[4];
        Vector3[] normals = new Vector3[4];
        Vector2[] uvs = new Vector2[4];
        int[] tris = new int[6];

        Color[] colors = new Color[4];

        float w = m_SkyBackgroundMaterial.mainTexture.width;
        float h = m_SkyBackgroundMaterial.mainTexture.height;

        float tw = m_SkyBackgroundTextureRect.width;
        float th = m_SkyBackgroundTextureRect.height;
        float scalez = 1f;
        // The quad spans 2 units in Y and 2·tw/th in Z, so a 1024×512 rect gives a 2×4 quad.
        float scaley = tw / th;

        vertices[0] = new Vector3(0f, -scalez, -scaley);
        vertices[1] = new Vector3(0f, scalez, -scaley);
        vertices[2] = new Vector3(0f, -scalez, scaley);
        vertices[3] = new Vector3(0f, scalez, scaley);

        normals[0] = new Vector3(-1f, 0f, 0f);
        normals[1] = new Vector3(-1f, 0f, 0f);
        normals[2] = new Vector3(-1f, 0f, 0f);
        normals[3] = new Vector3(-1f, 0f, 0f);

        // UVs are the rect divided by the texture size: xMin 256 on a 1024-wide texture gives u
        // 0.25.
        float umin = m_SkyBackgroundTextureRect.xMin / w;
        float umax = m_SkyBackgroundTextureRect.xMax / w;
        float vmin = m_SkyBackgroundTextureRect.yMin / h;
        float vmax = m_SkyBackgroundTextureRect.yMax / h;

        uvs[0] = new Vector2(umin, vmin);
        uvs[1] = new Vector2(umin, vmax);
        uvs[2] = new Vector2(umax, vmin);
        uvs[3] = new Vector2(umax, vmax);

        colors[0] = Color.white;
        colors[1] = Color.white;
        colors[2] = Color.white;
        colors[3] = Color.white;

        tris[0] = 0;
        tris[1] = 1;
        tris[2] = 2;
        tris[3] = 2;
        tris[4] = 1;
        tris[5] = 3;

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.uv = uvs;
        mesh.colors = colors;
        mesh.triangles = tris;

        meshf.mesh = mesh;

        meshr.material = m_SkyBackgroundMaterial;
        m_back_object = bkgd;
    }

    public void set_camera_settings(Vector3 pos, float orthosize) {
        if (m_back_object == null) {
            m_back_object = GameObject.Find("background");
        }
        if (m_back_object == null) {
            Debug.LogError("pas de fond de ciel");
            return;
        }
        if (m_LayerObjects == null) {
            Debug.LogError("m_LayerObjects est null");
            return;
        }
        // The background sits far back at x -900, follows the camera's Y and Z, and is scaled by
        // the ortho size.
        m_back_object.transform.position = new Vector3(-900f, pos.y, pos.z);
        m_back_object.transform.localScale = new Vector3(orthosize, orthosize, orthosize);

        // Layers use a fixed size of 100 whatever orthosize was passed, so w and h are one layer
        // tile in world units (200·tw/th by 200).
        orthosize = 100f;
        float w = orthosize * 2f * m_SkyBackgroundTextureRect.width / m_SkyBackgroundTextureRect.height;
        float h = orthosize * 2f;
        // Parallax: relative to the camera, layer 0 drifts by 0.66 of camera motion and layer 1 by
        // 0.33, with Repeat folding the offset into one tile. With pos.y 300 and h 200,
        // Repeat(198, 200) is 198, so layer 0 sits at y 102.
        m_LayerObjects[0].transform.position = new Vector3(-10f, pos.y - Mathf.Repeat(0.66f * pos.y, h), pos.z - Mathf.Repeat(0.66f * pos.z, w));
        m_LayerObjects[0].transform.localScale = new Vector3(orthosize, orthosize, orthosize);

        m_LayerObjects[1].transform.position = new Vector3(-800f, pos.y - Mathf.Repeat(0.33f * pos.y, h), pos.z - Mathf.Repeat(0.33f * pos.z, w));
        m_LayerObjects[1].transform.localScale = new Vector3(orthosize, orthosize, orthosize);
        return;
    }

    public void create_cloud_meshes(CloudLayerId layer) {
        float w = 2.0f * m_SkyBackgroundTextureRect.width / m_SkyBackgroundTextureRect.height;
        float h = 2f;

        // new layer
        create_cloud_mesh(layer);
        // The copies are made before any child is attached, so each holds only the mesh. Their
        // offsets (+h, +h and +w, +w) complete a 2×2 grid of tiles for the wrapped layer.
        GameObject mysky_sym = (GameObject)Instantiate(m_LayerObjects[(int)layer]);
        GameObject mysky_sym2 = (GameObject)Instantiate(m_LayerObjects[(int)layer]);
        GameObject mysky_sym3 = (GameObject)Instantiate(m_LayerObjects[(int)layer]);
        mysky_sym.transform.localPosition = new Vector3(0f, h, 0f);
        mysky_sym2.transform.localPosition = new Vector3(0f, h, w);
        mysky_sym3.transform.localPosition = new Vector3(0f, 0f, w);
        mysky_sym.transform.parent = m_LayerObjects[(int)layer].transform;
        mysky_sym2.transform.parent = m_LayerObjects[(int)layer].transform;
        mysky_sym3.transform.parent = m_LayerObjects[(int)layer].transform;
    }

    public void create_cloud_mesh(CloudLayerId layer) {
        // destroy clouds
        string name = layer.ToString();
        GameObject c = GameObject.Find(name);
        if (c) {
            GameObject.DestroyImmediate(c);
        }

        // create new layer
        GameObject l = new GameObject(layer.ToString());
        l.transform.parent = this.transform;
        m_LayerObjects[(int)layer] = l;

        Mesh m = new Mesh();
        MeshFilter mf = l.AddComponent<MeshFilter>();
        MeshRenderer mr = l.AddComponent<MeshRenderer>();
        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<List<int>> tris = new List<List<int>>();
        Vector3 normal = new Vector3(-1f, 0f, 0f);

        for (int cld = 0; cld < m_cloudMaterials.Length; cld++) {
            int width_texcloud = m_cloudMaterials[cld].mainTexture.width;
            int height_texcloud = m_cloudMaterials[cld].mainTexture.height;

            // Keeps clouds at the background's pixel density. With a rect height of 512, a 256×128
            // cloud gets half-height 0.25 and half-width 0.5.
            float scale = height_texcloud / m_SkyBackgroundTextureRect.height;

            List<int> local_tris = new List<int>();

            // Each matching CloudInfo adds one quad centred on its position; a material without
            // clouds still gets an empty submesh.
            foreach(CloudInfo ci in m_cloudinfo) {
                if (ci.id_material != cld) continue;
                if (ci.layer != layer) continue;
                float width_center = width_texcloud * scale / height_texcloud;
                float height_center = scale;

                float scale0_orthosize = -height_center;
                float scale1_orthosize = height_center;

                float scaleX0_mapsky = -width_center;
                float scaleX1_mapsky = width_center;

                Vector3 v0 = new Vector3(0f, ci.position.y + scale0_orthosize, ci.position.z + scaleX0_mapsky);
                Vector3 v1 = new Vector3(0f, ci.position.y + scale1_orthosize, ci.position.z + scaleX0_mapsky);
                Vector3 v2 = new Vector3(0f, ci.position.y + scale0_orthosize, ci.position.z + scaleX1_mapsky);
                Vector3 v3 = new Vector3(0f, ci.position.y + scale1_orthosize, ci.position.z + scaleX1_mapsky);

                int numvert = vertices.Count;
                vertices.Add(v0);
                vertices.Add(v1);
                vertices.Add(v2);
                vertices.Add(v3);
                normals.Add(normal);
                normals.Add(normal);
                normals.Add(normal);
                normals.Add(normal);
                uvs.Add(new Vector2(0f, 0f));
                uvs.Add(new Vector2(0f, 1f));
                uvs.Add(new Vector2(1f, 0f));
                uvs.Add(new Vector2(1f, 1f));
                local_tris.Add(numvert);
                local_tris.Add(numvert + 1);
                local_tris.Add(numvert + 2);
                local_tris.Add(numvert + 1);
                local_tris.Add(numvert + 3);
                local_tris.Add(numvert + 2);
            }

            tris.Add(local_tris);
        }

        // verticies
        m.vertices = vertices.ToArray();

        // normales
        m.normals = normals.ToArray();

        // texture coordinates
        m.uv = uvs.ToArray();

        // triangle indicies
        m.name = "mesh for " + l.name;
        // One submesh per material, so triangle list ii is drawn with m_cloudMaterials[ii].
        m.subMeshCount = m_cloudMaterials.Length;
        for (int ii = 0; ii < m_cloudMaterials.Length; ii++) {
            List<int> local_tris = tris[ii];
            m.SetTriangles(local_tris.ToArray(), ii);
        }

        m.Optimize();

        mf.mesh = m;
        mr.materials = m_cloudMaterials;
    }
}
