// Stand-in for Vectrosity (Starscene Software): VectorLine, a line drawn through points; nothing is drawn here,
// the line keeps its points, material, width and types, and its vectorObject holds its place in the scene.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType
	{
		Continuous,
	}

	public enum Joins
	{
		Fill,
	}

	public partial class VectorLine
	{
		public GameObject vectorObject;

		Vector3[] points3;
		Material material;
		float lineWidth;
		LineType lineType;
		Joins joins;

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins)
		{
			vectorObject = new GameObject(name);
			points3 = points;
			this.material = material;
			lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
		}

		// Draws the line in the world: its points are its object's mesh, which is not drawn here.
		public void Draw3D()
		{
		}
	}
}
