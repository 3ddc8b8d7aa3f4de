/*
 * Builds an in-memory drawing for the plug-ins. The three subassemblies come first, because each
 * applied subassembly later reads back the links of its subassembly by id. Then come corridors
 * whose baselines each get their own alignment and profile, and a profile view with cut and fill
 * hatch areas. Every object added is echoed as handle, type and name, which lists the handles that
 * can be typed when picking.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Example
{
    /// <summary>
    /// A small drawing to run the plug-ins on: two corridors along straight alignments, their
    /// subassemblies, and a profile view with two hatch areas.
    /// </summary>
    public static class Sample
    {
        public static Database Open()
        {
            Database db = Application.DocumentManager.Add("Sample.dwg").Database;
            // These ids must exist before any Baseline call, since Applied opens each of them to
            // copy its links.
            ObjectId[] subassemblies =
            {
                Add(db, Subassembly("RailSlope", "Top", "Datum")),
                Add(db, Subassembly("Pavement", "Pave", "Datum")),
                Add(db, Subassembly("PavementBase", "Base"))
            };
            // Main Corridor has two baselines, Main at northing 0 and Siding at -20, and both
            // share the same subassemblies.
            Add(db, Corridor("Main Corridor", Baseline(db, "Main", 0, subassemblies), Baseline(db, "Siding", -20, subassemblies)));
            Add(db, Corridor("Ramp Corridor", Baseline(db, "Ramp", 50, subassemblies)));
            var profileView = new ProfileView { Name = "PV - Main" };
            profileView.HatchAreas.Add(HatchArea("Cut", "Cut Hatch", "Existing Ground", "Design"));
            profileView.HatchAreas.Add(HatchArea("Fill", "Fill Hatch", "Design", "Existing Ground"));
            Add(db, profileView);
            return db;
        }

        private static ObjectId Add(Database db, DBObject dbObject)
        {
            ObjectId id = db.AddDBObject(dbObject);
            // The handle prints in hex, right-aligned in four places, and the type name is
            // left-aligned in twelve; handle 10 shows as "   A".
            Console.WriteLine("{0,4:X}  {1,-12} {2}", dbObject.Handle, dbObject.GetType().Name, dbObject.Name);
            return id;
        }

        /// <summary>One link for each code.</summary>
        private static Subassembly Subassembly(string name, params string[] codes)
        {
            var subassembly = new Subassembly { Name = name };
            foreach (string code in codes)
            {
                // The collection initializer adds code to the Codes list the link already has
                // instead of replacing that list.
                subassembly.Links.Add(new SubassemblyLink { Codes = { code } });
            }
            return subassembly;
        }

        private static Corridor Corridor(string name, params Baseline[] baselines)
        {
            var corridor = new Corridor { Name = name };
            corridor.Baselines.AddRange(baselines);
            return corridor;
        }

        /// <summary>Along its own alignment and profile: one region from 0 to 100, with an assembly every 25.</summary>
        private static Baseline Baseline(Database db, string name, double northing, ObjectId[] subassemblies)
        {
            // Direction and StartingStation keep their default of 0, so stations 0 to 100 run from
            // (0, northing) along the alignment's start direction.
            var alignment = new Alignment { Name = "Alignment - " + name, StartPoint = new Point3d(0, northing, 0), EndingStation = 100, StationIndexIncrement = 25 };
            // Each call adds a new alignment and profile, so no two baselines share them, and both
            // are printed before the corridor that holds them.
            var baseline = new Baseline { AlignmentId = Add(db, alignment), ProfileId = Add(db, new Entity { Name = "Profile - " + name }) };
            var region = new BaselineRegion { StartStation = 0, EndStation = 100 };
            // Stations 0, 25, 50, 75 and 100 give five applied assemblies; adding 25 is exact in
            // floating point, so 100 is reached and kept by <=.
            for (double station = 0; station <= 100; station += 25)
            {
                var assembly = new AppliedAssembly { Station = station };
                foreach (ObjectId id in subassemblies)
                {
                    // Every assembly applies all three subassemblies, in the order of the array.
                    assembly.GetAppliedSubassemblies().Add(Applied(id, station));
                }
                region.AppliedAssemblies.Add(assembly);
            }
            baseline.BaselineRegions.Add(region);
            return baseline;
        }

        /// <summary>The rail slope is parameter 1; each link runs from offset -3 to 3, a step lower than the one before.</summary>
        private static AppliedSubassembly Applied(ObjectId subassemblyId, double station)
        {
            var applied = new AppliedSubassembly { SubassemblyId = subassemblyId };
            applied.Parameters.Add(new AppliedSubassemblyParameter { KeyName = "Side", ValueAsObject = "Right" });
            applied.Parameters.Add(new AppliedSubassemblyParameter { KeyName = "RailSlope", ValueAsObject = -0.02 });
            // The first link starts at 10 and each later link 0.3 lower. RailSlope's Top link runs
            // from 10 at offset -3 to 9.94 at offset 3, and its Datum link from 9.7 to 9.64. The
            // fixed 0.06 drop over 6 units is used for every link and does not read the RailSlope
            // parameter.
            double elevation = 10;
            foreach (SubassemblyLink link in ((Subassembly)subassemblyId.GetObject(OpenMode.ForRead)).Links)
            {
                var calculated = new CalculatedLink();
                calculated.CorridorCodes.AddRange(link.Codes);
                calculated.CalculatedPoints.Add(new CalculatedPoint { StationOffsetElevationToBaseline = new Point3d(station, -3, elevation) });
                calculated.CalculatedPoints.Add(new CalculatedPoint { StationOffsetElevationToBaseline = new Point3d(station, 3, elevation - 0.06) });
                applied.Links.Add(calculated);
                elevation -= 0.3;
            }
            return applied;
        }

        private static ProfileHatchArea HatchArea(string name, string style, string upperProfile, string lowerProfile)
        {
            // Cut is bounded above by existing ground and below by the design profile; Fill swaps
            // the two.
            return new ProfileHatchArea
            {
                Name = name,
                ShapeStyleName = style,
                Criteria =
                {
                    new ProfileCriteria { BoundaryType = HatchBoundaryType.Upper, ProfileName = upperProfile },
                    new ProfileCriteria { BoundaryType = HatchBoundaryType.Lower, ProfileName = lowerProfile }
                }
            };
        }
    }
}
