/*
 * Builds a UI mesh from the point array lala as separate triangles that share no vertices.
 */
namespace UnityEngine.UI.Extensions {
	[AddComponentMenu("UI/Extensions/Primitives/UI Polygon")]
	public class UIPolygon : MaskableGraphic {
		public Vector2[] lala;
		protected override void OnPopulateMesh(Mesh m) {
			Color32 color32 = color;
			if(lala.Length > 0){

				using (var vh = new VertexHelper()) {
			        // Each c adds points c-1, c and c+1 as new vertices, with the following point
			        // as UV, so four points give triangles 0-1-2 and 1-2-3.
			        for (int c = 1; c < lala.Length - 1; c++) {		        
			            vh.AddVert(lala[c-1], color32, lala[c]);
						vh.AddVert(lala[c], color32, lala[c+1]);
						vh.AddVert(lala[c+1], color32, lala[c-1]);
						vh.AddTriangle(3*c-3,3*c-2,3*c-1);
						vh.FillMesh(m);
			        }
				} 
		    }
		}
	}
}
