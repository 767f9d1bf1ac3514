/*
 * Collects drill holes and groups them by exact diameter, then by tool. Add fills holelist.
 * Agregate builds holeagrlist from it, sorted by diameter. AgregateByTool merges those groups into
 * holebytool by mill flag and tool diameter. Groups hold positions in holelist, so holelist must
 * stay unchanged while the groups are in use.
 */
using System;
using System.Collections.Generic;

namespace GerbEx
{
	//single hole
	public class DrillHole
	{
		public double d;
		public GerberAndExcellon.MeasuringValue x = new GerberAndExcellon.MeasuringValue();
		public GerberAndExcellon.MeasuringValue y = new GerberAndExcellon.MeasuringValue();

		public DrillHole()
		{
			d = 0;
		}

		public DrillHole(ref GerberAndExcellon.MeasuringValue x, ref GerberAndExcellon.MeasuringValue y, double diameter)
		{
			// Copies value and mode into this hole's own instances rather than keeping the
			// caller's objects.
			this.x.Set(x.Value, x.mode);
			this.y.Set(y.Value, y.mode);
			d = diameter;
		}
	}

	//grouped by diameter
	public class DrillHoleAgregation:IComparable<DrillHoleAgregation>
	{
		public double d;
		public List<int> id = new List<int>();
		public bool mill = false;
		public double toold = 0;

		public DrillHoleAgregation(double d = 0)
		{
			this.d = d;
		}
		public DrillHoleAgregation(double d, int id)
		{
			this.d = d;
			this.id.Add(id);
		}
		public void AddID(int id)
		{
			this.id.Add(id);
		}

		/// <summary>
		/// Orders groups by ascending diameter, which holeagrlist.Sort relies on.
		/// </summary>
		public int CompareTo(DrillHoleAgregation dha)
		{
			if (this.d < dha.d) return -1;
			if (this.d > dha.d) return 1;
			return 0;
		}
	}

	//holes lists and agregation
	public class DrillHoleList
	{
		public List<DrillHole> holelist = new List<DrillHole>(); //single holes
		public List<DrillHoleAgregation> holeagrlist = new List<DrillHoleAgregation>(); //holes grouped by diameter
		public List<DrillHoleAgregation> holebytool = new List<DrillHoleAgregation>(); //holes grouped by tool

		public DrillHoleList()
		{
		}
		public void Clear()
		{
			holelist.Clear();
			holeagrlist.Clear();
		}
		DrillHoleAgregation NewGroupByTool(bool mill, double toold)
		{
			DrillHoleAgregation dha = null;
			foreach (DrillHoleAgregation d in holebytool)
			{
				// Needs an exact match on both flag and tool diameter; otherwise a new group with
				// diameter 0 is added.
				if (d.mill == mill && d.toold == toold)
					return d;
			}
			dha = new DrillHoleAgregation(0);
			holebytool.Add(dha);
			dha.mill = mill;
			dha.toold = toold;
			return dha;
		}
		public void AgregateByTool() //Agregate by tool
		{
			holebytool.Clear();
			// Reads holeagrlist, so Agregate must run first; ids of groups sharing a tool are
			// appended in diameter order.
			foreach (DrillHoleAgregation dha in holeagrlist)
			{
					DrillHoleAgregation d=NewGroupByTool(dha.mill,dha.toold);
					foreach(int id in dha.id)
						d.id.Add(id);
			}
		}
		public void Add(ref GerberAndExcellon.MeasuringValue x, ref GerberAndExcellon.MeasuringValue y, double diameter)
		{
			holelist.Add(new DrillHole(ref x, ref y, diameter));
		}
		DrillHoleAgregation GetDHAbyD(double d)
		{
			foreach (DrillHoleAgregation dha in holeagrlist)
			{
				if (dha.d == d)
					return dha;
			}
			return null;
		}
		public void Agregate() //Agregate by diameters
		{
			int id=0;
			// Rebuilt groups start with mill false and toold 0, so tool settings must be assigned
			// after this call.
			holeagrlist.Clear();
			foreach (DrillHole h in holelist)
			{
				// Uses exact double equality, so holes of 0.8, 1.0 and 0.8 give groups 0.8 {0, 2}
				// and 1.0 {1}.
				DrillHoleAgregation dha = GetDHAbyD(h.d);
				if (dha != null)
				{
					dha.AddID(id);
				}
				else {
					holeagrlist.Add(new DrillHoleAgregation(h.d, id));
				}
				id++;
			}
			holeagrlist.Sort();
		}
	}
}
