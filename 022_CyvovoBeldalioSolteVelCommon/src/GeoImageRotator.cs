using System;
using GARNOTRO.Base.Drawing;
using VidLibNet;
using Text = GARNOTRO.Base.Drawing.Entity.Text;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// How a diagram's geometry is turned about the origin: by RotateVectorRadians (about X, then
	/// Y, then Z), and with Custom_XYZ then also by RotateCustomRadians about the axis
	/// RotateCustomUnitVector.
	/// </summary>
	public class GeoImageRotator
	{
		public enum RotateOrders
		{
			XYZ,
			Custom_XYZ
		}

		public RotateOrders RotateOrder { get; set; } = RotateOrders.XYZ;
		public Point3d RotateVectorRadians { get; set; } = new Point3d();
		public Point3d RotateCustomUnitVector { get; set; } = new Point3d(0.0, 0.0, 1.0);
		public double RotateCustomRadians { get; set; }

		public Point3d Rotate(Point3d p)
		{
			Point3d r = About(p, new Point3d(1, 0, 0), RotateVectorRadians.X);
			r = About(r, new Point3d(0, 1, 0), RotateVectorRadians.Y);
			r = About(r, new Point3d(0, 0, 1), RotateVectorRadians.Z);
			if (RotateOrder == RotateOrders.Custom_XYZ)
				r = About(r, RotateCustomUnitVector, RotateCustomRadians);
			return r;
		}

		/// <summary>
		/// p turned by angle (right-handed) about the axis through the origin (Rodrigues).
		/// </summary>
		private static Point3d About(Point3d p, Point3d axis, double angle)
		{
			double len = Math.Sqrt(axis.X * axis.X + axis.Y * axis.Y + axis.Z * axis.Z);
			double kx = axis.X / len, ky = axis.Y / len, kz = axis.Z / len;
			double cos = Math.Cos(angle), sin = Math.Sin(angle);
			double dot = (kx * p.X + ky * p.Y + kz * p.Z) * (1 - cos);
			return new Point3d(
				p.X * cos + (ky * p.Z - kz * p.Y) * sin + kx * dot,
				p.Y * cos + (kz * p.X - kx * p.Z) * sin + ky * dot,
				p.Z * cos + (kx * p.Y - ky * p.X) * sin + kz * dot);
		}
	}

	/// <summary>
	/// A line of a diagram, named, with its linetype; GetTranslation gives it as its rotator
	/// turns it at that moment.
	/// </summary>
	public class GeoImageLine
	{
		private readonly Point3d p1, p2;
		private readonly GeoImageRotator rotator;

		public GeoImageLine(Point3d p1, Point3d p2, string name, LineType lineType, GeoImageRotator rotator)
		{
			this.p1 = p1;
			this.p2 = p2;
			Name = name;
			LineType = lineType;
			this.rotator = rotator;
		}

		public string Name { get; private set; }
		public LineType LineType { get; private set; }

		public Geometry GetTranslation()
		{
			return new Line(rotator.Rotate(p1), rotator.Rotate(p2));
		}

		public static implicit operator Geometry(GeoImageLine line)
		{
			return line.GetTranslation();
		}
	}

	/// <summary>
	/// A text of a diagram, named; GetTranslation gives it with its point turned as its rotator
	/// turns it at that moment, and turned in the XY plane by the rotator's angle about Z.
	/// </summary>
	public class GeoImageText
	{
		private readonly Point3d point;
		private readonly string text;
		private readonly Text.JustifyType justify;
		private readonly double height;
		private readonly GeoImageRotator rotator;

		public GeoImageText(Point3d point, string text, string name, Text.JustifyType justify, double height, GeoImageRotator rotator)
		{
			this.point = point;
			this.text = text;
			Name = name;
			this.justify = justify;
			this.height = height;
			this.rotator = rotator;
		}

		public string Name { get; private set; }

		public Geometry GetTranslation()
		{
			var t = new Text(text, rotator.Rotate(point), height);
			t.Justify = justify;
			Point3d x = rotator.Rotate(new Point3d(1, 0, 0));
			t.Rotation = Math.Atan2(x.Y, x.X);
			return t;
		}

		public static implicit operator Geometry(GeoImageText text)
		{
			return text.GetTranslation();
		}
	}
}
