/*
 * Calls the editor commands directly on freshly built components and checks their results.
 * PullTowers and UpdateIds number tower types from a base index, a tavern shield's pull keeps its
 * own renderer, BakeVColor gives coloured renderers vertex-coloured meshes, and CircleRenderer
 * builds a ring mesh. Most tests reset the runner first and build their objects by hand; the
 * shield test needs a booted game that is past the first prestige.
 */
using UnityEngine;
using Xunit;

namespace Jobs
{
    /// <summary>J35: the editor's context-menu commands do their work when called on their component.</summary>
    public class J35_EditorCommandsTests
    {
        [Fact]
        public void PullTowersListsTheChildTypesInOrderAndNumbersThemFromTheBaseIndex()
        {
            GameRunner.Reset();
            TowerTypes types = new GameObject("TowerTypes").AddComponent<TowerTypes>();
            types.BaseIndex = 6;
            TowerType[] children = new TowerType[3];
            for (int i = 0; i < children.Length; i++)
            {
                children[i] = new GameObject("Tower" + i).AddComponent<TowerType>();
                children[i].transform.SetParent(types.transform);
            }

            // PullTowers takes the child TowerType components in hierarchy order and numbers them
            // 6, 7 and 8 from BaseIndex 6.
            types.PullTowers();

            Assert.Equal(children, types.Towers);
            Assert.Equal(new[] { 6, 7, 8 }, System.Array.ConvertAll(types.Towers, t => t.TowerId));
        }

        [Fact]
        public void UpdateIdsRenumbersTheListedTypesInListOrder()
        {
            GameRunner.Reset();
            TowerTypes types = new GameObject("TowerTypes").AddComponent<TowerTypes>();
            TowerType a = new GameObject("A").AddComponent<TowerType>(), b = new GameObject("B").AddComponent<TowerType>();
            types.BaseIndex = 12;
            types.Towers = new[] { b, a };

            // Ids follow the list, not the order of creation: b comes first and gets 12, and a
            // comes second and gets 13.
            types.UpdateIds();

            Assert.Equal(new[] { 13, 12 }, new[] { a.TowerId, b.TowerId });
        }

        [Fact]
        public void PullOnATavernShieldTakesTheMeshRendererOnItsOwnObject()
        {
            // try/finally is used instead of using because run is replaced by the restarted
            // runner, and a using variable cannot be reassigned; finally disposes whichever runner
            // is current.
            GameRunner run = GameRunner.BootPastTutorial();
            try
            {
                run.Game.Stats.PrestigeCount = 1; // the tavern opens after the first prestige (J19)
                run = run.Restart();
                run.Run("wait 2", "click BTN_Tavern", "wait 3");
                EShield shield = Object.FindObjectOfType<EShield>();
                MeshRenderer body = shield.Renderer;

                shield.Editor_Pull();

                Assert.NotNull(shield.Renderer);
                Assert.Same(body, shield.Renderer);
            }
            finally
            {
                run.Dispose();
            }
        }

        /// <summary>
        /// Makes a Part object that draws mesh with a Standard material of the given colour, which
        /// is the colour that the bake is expected to paint.
        /// </summary>
        static MeshRenderer Renderer(Mesh mesh, Color colour)
        {
            GameObject go = new GameObject("Part");
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material(Shader.Find("Standard")) { color = colour };
            return renderer;
        }

        [Fact]
        public void BakeVColorGivesEachColouredRendererAMeshPaintedInItsMaterialColour()
        {
            GameRunner.Reset();
            Mesh source = new Mesh { name = "Quad" };
            source.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up, Vector3.one };
            source.normals = new[] { Vector3.back, Vector3.back, Vector3.back, Vector3.back };
            Vector4 tangent = new Vector4(1, 0, 0, 1);
            source.tangents = new[] { tangent, tangent, tangent, tangent };
            source.uv = new[] { Vector2.zero, Vector2.right, Vector2.up, Vector2.one };
            source.subMeshCount = 2;
            source.SetTriangles(new[] { 0, 1, 2 }, 0);
            source.SetTriangles(new[] { 1, 3, 2 }, 1);
            BakeVColor bake = new GameObject("Model").AddComponent<BakeVColor>();
            Mesh other = new Mesh { name = "Tri" };
            other.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up };
            other.SetTriangles(new[] { 0, 1, 2 }, 0);
            // Five renderers: white on the quad, two reds sharing the quad, blue on the quad, and
            // red on a separate triangle. Together they cover an uncoloured case, sharing, and the
            // same colour on another mesh.
            bake.MeshRenderers = new[] { Renderer(source, Color.white), Renderer(source, Color.red), Renderer(source, Color.red), Renderer(source, Color.blue), Renderer(other, Color.red) };

            bake.BakeColor();

            Mesh[] meshes = System.Array.ConvertAll(bake.MeshRenderers, r => r.GetComponent<MeshFilter>().sharedMesh);
            // The white renderer keeps the source mesh, so white counts as needing no bake.
            Assert.Same(source, meshes[0]);
            // Renderers with the same mesh and colour share one baked mesh.
            Assert.Same(meshes[1], meshes[2]);
            Assert.Equal(new[] { Color.red, Color.red, Color.red, Color.red }, meshes[1].colors);
            Assert.Equal(new[] { Color.blue, Color.blue, Color.blue, Color.blue }, meshes[3].colors);
            Assert.Equal(source.vertices, meshes[3].vertices);
            Assert.Equal(source.uv, meshes[3].uv);
            Assert.Equal(source.normals, meshes[3].normals);
            Assert.Equal(source.tangents, meshes[3].tangents);
            Assert.Equal(other.vertices, meshes[4].vertices); // same colour, its own shape
            // The baked copy keeps the second submesh's triangles, not only the first submesh's.
            Assert.Equal(new[] { 1, 3, 2 }, meshes[3].GetTriangles(1));
        }

        [Fact]
        public void CircleRendererBuildsARingOfInnerAndOuterVertices()
        {
            GameRunner.Reset();
            GameObject go = new GameObject("Ring");
            MeshFilter filter = go.AddComponent<MeshFilter>();
            CircleRenderer circle = go.AddComponent<CircleRenderer>();
            circle.SegmentCount = 4;
            circle.OuterRadius = 2f;
            circle.InnerRadius = 1f;

            circle.UpdateMesh();

            Mesh mesh = filter.sharedMesh;
            // Four segments give one inner and one outer vertex each, so 8 vertices: vertex 0 is
            // at inner radius 1 and vertex 1 at outer radius 2, both along +y.
            Assert.Equal(8, mesh.vertexCount);
            Assert.Equal(new Vector3(0f, 1f, 0f), mesh.vertices[0]);
            Assert.Equal(new Vector3(0f, 2f, 0f), mesh.vertices[1]);
            // Vertex 3 is the outer vertex of segment 1, a quarter turn on, at x = 2; its uv has u
            // = 1/4 and v = 1 for the outer edge.
            Assert.Equal(2f, mesh.vertices[3].x, 4);
            Assert.Equal(new Vector2(0.25f, 1f), mesh.uv[3]);
            // Each segment is a quad of two triangles, so 4 × 2 × 3 = 24 indices; the last six
            // join segment 3's vertices 6 and 7 back to 0 and 1, closing the ring.
            Assert.Equal(24, mesh.triangles.Length);
            Assert.Equal(new[] { 6, 7, 0, 7, 1, 0 }, mesh.triangles[18..]);
        }
    }
}
