/*
 * Declares a ShapePolygon subclass that adds no members of its own.
 */
namespace ShapesControl.Controls {
	internal class ShapeSpeedPolygon : ShapePolygon { }
}
