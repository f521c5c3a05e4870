/*
 * Builds, and caches per name, a food's visuals from a PNG named after it: the texture, a mesh
 * that extrudes its opaque pixels, and tinted URP Lit materials. Build swaps an item's renderers
 * for one model child, gives its MeshFilter and MeshRenderer to the FoodMarker, then calls the
 * marker's Refresh. The caches are static, so each file is read and each mesh is built once per
 * process, and later callers get the same objects.
 */
using System.Collections.Generic; using System.IO; using UnityEngine;

namespace MinecraftFoods;
internal static class Visuals {
  static readonly Dictionary<string, Texture2D> Textures = new(); static readonly Dictionary<string, Mesh> Meshes = new(); static readonly Dictionary<string, Material> Materials = new();
  // textures/<name>.png beside the DLL, point-filtered; a missing file throws.
  internal static Texture2D TextureFor(string name) {
    if (Textures.TryGetValue(name, out var cached)) return cached;
    // The 2x2 size is replaced by the PNG's own size when LoadImage decodes it; point filtering
    // keeps pixel edges hard.
    var texture = new Texture2D(2, 2) { name = name, filterMode = FilterMode.Point }; texture.LoadImage(File.ReadAllBytes(Path.Combine(Plugin.Root, "textures", name + ".png")));
    return Textures[name] = texture;
  }
  internal static Texture2D IconFor(string name) => TextureFor(name);
  // The texture's opaque pixels extruded one pixel deep: front and back faces, and a side wherever an opaque pixel meets a clear one or the border.
  internal static Mesh MeshFor(string name) {
    if (Meshes.TryGetValue(name, out var cached)) return cached;
    var t = TextureFor(name); var vertices = new List<Vector3>(); var uv = new List<Vector2>(); var triangles = new List<int>();
    // s is the longer side in pixels, so the mesh's longer side spans one unit; d is half a pixel
    // in those units, so the slab is one pixel thick. For 16x16, s = 16 and d = 1/32.
    float s = Mathf.Max(t.width, t.height), d = .5f / s;
    // Coordinates outside the texture count as clear, so border pixels get sides; alpha above one
    // half counts as opaque.
    bool Solid(int x, int y) => x >= 0 && y >= 0 && x < t.width && y < t.height && t.GetPixel(x, y).a > .5f;
    Vector3 P(int x, int y, float z) => new((x - t.width / 2f) / s, (y - t.height / 2f) / s, z);
    for (int x = 0; x < t.width; x++) for (int y = 0; y < t.height; y++) {
      if (!Solid(x, y)) continue;
      var texel = new Vector2((x + .5f) / t.width, (y + .5f) / t.height);
      // Every quad gets four vertices of its own, all with the pixel centre as UV, so each face
      // shows one pixel's colour, and RecalculateNormals gives flat normals per face.
      void Quad(Vector3 a, Vector3 b, Vector3 c, Vector3 e) { int i = vertices.Count; vertices.AddRange(new[] { a, b, c, e }); uv.AddRange(new[] { texel, texel, texel, texel }); triangles.AddRange(new[] { i, i + 1, i + 2, i, i + 2, i + 3 }); }
      Quad(P(x, y, -d), P(x, y + 1, -d), P(x + 1, y + 1, -d), P(x + 1, y, -d));
      Quad(P(x + 1, y, d), P(x + 1, y + 1, d), P(x, y + 1, d), P(x, y, d));
      if (!Solid(x - 1, y)) Quad(P(x, y, d), P(x, y + 1, d), P(x, y + 1, -d), P(x, y, -d));
      if (!Solid(x + 1, y)) Quad(P(x + 1, y, -d), P(x + 1, y + 1, -d), P(x + 1, y + 1, d), P(x + 1, y, d));
      if (!Solid(x, y - 1)) Quad(P(x + 1, y, -d), P(x + 1, y, d), P(x, y, d), P(x, y, -d));
      if (!Solid(x, y + 1)) Quad(P(x, y + 1, -d), P(x, y + 1, d), P(x + 1, y + 1, d), P(x + 1, y + 1, -d));
    }
    var mesh = new Mesh { name = name, vertices = vertices.ToArray(), uv = uv.ToArray(), triangles = triangles.ToArray() }; mesh.RecalculateNormals();
    return Meshes[name] = mesh;
  }
  internal static Material MaterialFor(string name, Color tint) {
    string key = name + tint;
    if (Materials.TryGetValue(key, out var cached)) return cached;
    // The key includes the tint's text, so one texture with two tints gets two materials.
    return Materials[key] = new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = key, mainTexture = TextureFor(name), color = tint };
  }
  // Puts a model child (MeshFilter, MeshRenderer, BoxCollider) in place of the template's model, scaled to its size.
  internal static void Build(Item item, FoodMarker marker) {
    Vector3 at = Vector3.zero; float size = .3f;
    foreach (var old in item.GetComponentsInChildren<MeshRenderer>(true)) {
      if (!old) continue; // already destroyed with its parent
      var bounds = old.GetComponent<MeshFilter>()?.sharedMesh?.bounds ?? default; at = old.transform.localPosition;
      // A renderer with no mesh leaves size as it was, .3 at first. Otherwise the longer side of
      // its bounds, times its x scale, becomes the model's uniform scale, which matches that
      // length because MeshFor's longer side is one unit. The last live renderer sets both
      // position and size.
      if (bounds.size.x > 0) size = Mathf.Max(bounds.size.x, bounds.size.y) * old.transform.localScale.x;
      Object.DestroyImmediate(old.gameObject);
    }
    var model = new GameObject("MCFood_Model"); model.transform.SetParent(item.transform, false); model.transform.localPosition = at; model.transform.localScale = Vector3.one * size;
    marker.mesh = model.AddComponent<MeshFilter>(); marker.visual = model.AddComponent<MeshRenderer>(); model.AddComponent<BoxCollider>(); marker.meshSize = size;
    marker.Refresh();
  }
}
