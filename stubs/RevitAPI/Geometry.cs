// Stand-in for Revit's API (Autodesk.Revit.DB): points, curves, locations, solids, faces and
// connectors, plain in-memory values. Not Revit.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum ConnectorType
    {
        Invalid,
        End,
        Curve,
    }

    public enum ConnectorProfileType
    {
        Invalid,
        Round,
        Rectangular,
        Oval,
    }

    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double DistanceTo(XYZ source) => (this - source).GetLength();

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);

        public XYZ Normalize() => this / GetLength();

        public bool IsAlmostEqualTo(XYZ source) => DistanceTo(source) < 1e-9;

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static XYZ operator /(XYZ a, double value) => new XYZ(a.X / value, a.Y / value, a.Z / value);
    }

    public class Transform
    {
        public static Transform Identity => new Transform(new XYZ(1, 0, 0));

        /// <summary>Stand-in only: a coordinate system given by its X axis.</summary>
        public Transform(XYZ basisX)
        {
            BasisX = basisX;
        }

        public XYZ BasisX { get; }
    }

    public abstract class Curve
    {
        public abstract XYZ GetEndPoint(int index);

        public double Length => GetEndPoint(0).DistanceTo(GetEndPoint(1));
    }

    public class Line : Curve
    {
        private readonly XYZ[] ends;

        private Line(XYZ endpoint1, XYZ endpoint2)
        {
            ends = new[] { endpoint1, endpoint2 };
        }

        /// <summary>
        /// Revit throws when the two points are too close to form a line. This stub accepts any
        /// points, and two equal points give a Direction of NaN.
        /// </summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) => new Line(endpoint1, endpoint2);

        public XYZ Direction => (ends[1] - ends[0]).Normalize();

        public override XYZ GetEndPoint(int index) => ends[index];
    }

    public abstract class Location
    {
        public abstract bool Move(XYZ translation);
    }

    public class LocationPoint : Location
    {
        public XYZ Point { get; set; }

        public override bool Move(XYZ translation)
        {
            Point = Point + translation;
            return true;
        }
    }

    public class LocationCurve : Location
    {
        public Curve Curve { get; set; }

        public override bool Move(XYZ translation)
        {
            // Any curve becomes a straight line between the moved ends, unlike Revit, which moves
            // the curve and keeps its shape.
            Curve = Line.CreateBound(Curve.GetEndPoint(0) + translation, Curve.GetEndPoint(1) + translation);
            return true;
        }
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }
    }

    public abstract class GeometryObject
    {
    }

    public class GeometryElement : List<GeometryObject>
    {
    }

    public class Solid : GeometryObject
    {
        public FaceArray Faces { get; } = new FaceArray();
    }

    public class FaceArray : List<Face>
    {
    }

    public abstract class Face
    {
        public Reference Reference { get; set; }
    }

    public class PlanarFace : Face
    {
        public XYZ FaceNormal { get; set; }
    }

    public class Reference
    {
        private readonly int index;

        /// <summary>Stand-in only: the face with the given index of an element.</summary>
        public Reference(ElementId elementId, int index)
        {
            ElementId = elementId;
            this.index = index;
        }

        public ElementId ElementId { get; }

        public string ConvertToStableRepresentation(Document document) => ElementId.IntegerValue + ":" + index + ":SURFACE";
    }

    public class Connector
    {
        public ConnectorType ConnectorType { get; set; }
        public ConnectorProfileType Shape { get; set; }
        public Transform CoordinateSystem { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class ConnectorSet : List<Connector>
    {
    }

    public class ConnectorManager
    {
        public ConnectorSet Connectors { get; } = new ConnectorSet();
    }
}
