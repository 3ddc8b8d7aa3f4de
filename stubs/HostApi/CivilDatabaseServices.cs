// Stand-in for the host's API (Autodesk.Civil.DatabaseServices): corridors, their baselines,
// regions and applied assemblies, subassemblies, straight alignments and profile views.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>The ids of one kind of object in the drawing.</summary>
    public abstract class DrawingObjectCollection : IDisposable
    {
        protected readonly List<ObjectId> _ids;

        internal DrawingObjectCollection(List<ObjectId> ids)
        {
            _ids = ids;
        }

        public int Count => _ids.Count;

        public ObjectId this[int index] => _ids[index];

        public void Dispose()
        {
        }
    }

    public class CorridorCollection : DrawingObjectCollection
    {
        internal CorridorCollection(List<ObjectId> ids) : base(ids)
        {
        }

        public ObjectId this[string name]
        {
            get
            {
                ObjectId[] found = _ids.Where(id => id.GetObject(OpenMode.ForRead).Name == name).ToArray();
                return found.Length > 0 ? found[0] : throw new ArgumentException("No corridor named " + name + ".");
            }
        }
    }

    public class SubassemblyCollection : DrawingObjectCollection
    {
        internal SubassemblyCollection(List<ObjectId> ids) : base(ids)
        {
        }
    }

    public class Corridor : Entity
    {
        public BaselineCollection Baselines { get; } = new BaselineCollection();
    }

    public class BaselineCollection : List<Baseline>, IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class Baseline : IDisposable
    {
        public ObjectId AlignmentId { get; set; }
        public ObjectId ProfileId { get; set; }
        public List<BaselineRegion> BaselineRegions { get; } = new List<BaselineRegion>();

        public double[] SortedStations() => BaselineRegions.SelectMany(r => r.SortedStations()).Distinct().OrderBy(s => s).ToArray();

        /// <summary>The assembly in force at the station: the last one applied at or before it in its region.</summary>
        public AppliedAssembly GetAppliedAssemblyAtStation(double station)
        {
            // Regions are filtered by StartStation and EndStation inclusive. Among their
            // assemblies at or before the station, the one with the highest Station wins, so
            // station 60 gives the assembly at 50.
            AppliedAssembly found = BaselineRegions
                .Where(r => r.StartStation <= station && station <= r.EndStation)
                .SelectMany(r => r.AppliedAssemblies)
                .Where(a => a.Station <= station)
                .OrderBy(a => a.Station)
                .LastOrDefault();
            return found ?? throw new ArgumentException("No applied assembly at station " + station + ".");
        }

        public AppliedAssembly GetAppliedAssemblyAtIndex(int index) => BaselineRegions.SelectMany(r => r.AppliedAssemblies).ElementAt(index);

        /// <summary>Station, offset and elevation to world coordinates, along the baseline's alignment.</summary>
        public Point3d StationOffsetElevationToXYZ(Point3d stationOffsetElevation)
        {
            double x = 0, y = 0;
            ((Alignment)AlignmentId.GetObject(OpenMode.ForRead)).PointLocation(stationOffsetElevation.X, stationOffsetElevation.Y, ref x, ref y);
            return new Point3d(x, y, stationOffsetElevation.Z);
        }

        public void Dispose()
        {
        }
    }

    public class BaselineRegion : IDisposable
    {
        private readonly List<double> _additionalStations = new List<double>();

        public double StartStation { get; set; }
        public double EndStation { get; set; }
        public AppliedAssemblyCollection AppliedAssemblies { get; } = new AppliedAssemblyCollection();

        public double[] SortedStations() => AppliedAssemblies.Stations().Concat(_additionalStations).Distinct().OrderBy(s => s).ToArray();

        /// <summary>
        /// The description is dropped in this stub, whereas the Autodesk.Civil API keeps it with
        /// the added station.
        /// </summary>
        public void AddStation(double station, string description) => _additionalStations.Add(station);

        public double[] AdditionalStations() => _additionalStations.OrderBy(s => s).ToArray();

        public void ClearAdditionalStations() => _additionalStations.Clear();

        public void DeleteStation(double station) => _additionalStations.Remove(station);

        public void Dispose()
        {
        }
    }

    public class AppliedAssemblyCollection : List<AppliedAssembly>
    {
        public double[] Stations() => this.Select(a => a.Station).ToArray();

        public AppliedAssembly GetItemAt(int index) => this[index];
    }

    public class AppliedAssembly : IDisposable
    {
        private readonly List<AppliedSubassembly> _subassemblies = new List<AppliedSubassembly>();

        public double Station { get; set; }

        public List<AppliedSubassembly> GetAppliedSubassemblies() => _subassemblies;

        public void Dispose()
        {
        }
    }

    public class AppliedSubassembly : IDisposable
    {
        public ObjectId SubassemblyId { get; set; }
        public List<AppliedSubassemblyParameter> Parameters { get; } = new List<AppliedSubassemblyParameter>();
        public List<CalculatedLink> Links { get; } = new List<CalculatedLink>();

        public void Dispose()
        {
        }
    }

    public class AppliedSubassemblyParameter
    {
        public string KeyName { get; set; }
        public object ValueAsObject { get; set; }
    }

    public class CalculatedLink : IDisposable
    {
        public List<string> CorridorCodes { get; } = new List<string>();
        public List<CalculatedPoint> CalculatedPoints { get; } = new List<CalculatedPoint>();

        public void Dispose()
        {
        }
    }

    public class CalculatedPoint
    {
        public Point3d StationOffsetElevationToBaseline { get; set; }
    }

    public class Subassembly : Entity
    {
        public List<SubassemblyLink> Links { get; } = new List<SubassemblyLink>();
    }

    public class SubassemblyLink
    {
        public List<string> Codes { get; } = new List<string>();
    }

    /// <summary>A straight alignment from its start point along its direction (radians).</summary>
    public class Alignment : Entity
    {
        public Point3d StartPoint { get; set; }
        public double Direction { get; set; }
        public double StartingStation { get; set; }
        public double EndingStation { get; set; }
        public double StationIndexIncrement { get; set; }

        /// <summary>A positive offset lies to the right of the direction of travel.</summary>
        public void PointLocation(double station, double offset, ref double easting, ref double northing)
        {
            // The alignment is one straight line. With Direction 0 and StartPoint (0, 50), station
            // 30 at offset 2 gives easting 30 and northing 48, which places positive offsets to
            // the right.
            double along = station - StartingStation;
            easting = StartPoint.X + along * Math.Cos(Direction) + offset * Math.Sin(Direction);
            northing = StartPoint.Y + along * Math.Sin(Direction) - offset * Math.Cos(Direction);
        }

        public void PointLocation(double station, double offset, double tolerance, ref double easting, ref double northing, ref double bearing)
        {
            // The tolerance is ignored, and the bearing is always Direction, since this alignment
            // never turns.
            PointLocation(station, offset, ref easting, ref northing);
            bearing = Direction;
        }
    }

    public class ProfileView : Entity
    {
        public List<ProfileHatchArea> HatchAreas { get; } = new List<ProfileHatchArea>();
    }

    public class ProfileHatchArea
    {
        public string Name { get; set; }
        public string ShapeStyleName { get; set; }
        public List<ProfileCriteria> Criteria { get; } = new List<ProfileCriteria>();
    }

    public enum HatchBoundaryType
    {
        Upper,
        Lower
    }

    public class ProfileCriteria
    {
        public HatchBoundaryType BoundaryType { get; set; }
        public string ProfileName { get; set; }
    }
}
