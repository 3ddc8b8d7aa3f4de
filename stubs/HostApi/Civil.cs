// Stand-in for the host's API (Autodesk.Civil and Autodesk.Civil.ApplicationServices): the
// civil view of the active drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;

namespace Autodesk.Civil
{
    public class CivilException : Exception
    {
    }
}

namespace Autodesk.Civil.ApplicationServices
{
    public static class CivilApplication
    {
        public static CivilDocument ActiveDocument =>
            new CivilDocument(AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
    }

    public class CivilDocument : IDisposable
    {
        private readonly Database _database;

        internal CivilDocument(Database database)
        {
            _database = database;
        }

        public CorridorCollection CorridorCollection => new CorridorCollection(IdsOf<Corridor>());

        public SubassemblyCollection SubassemblyCollection => new SubassemblyCollection(IdsOf<Subassembly>());

        public DocumentSettings Settings { get; } = new DocumentSettings();

        public void Dispose()
        {
        }

        private List<ObjectId> IdsOf<T>() => _database.Objects.OfType<T>().Cast<DBObject>().Select(o => o.ObjectId).ToList();
    }

    public class DocumentSettings
    {
        public DrawingSettings DrawingSettings { get; } = new DrawingSettings();
    }

    public class DrawingSettings
    {
        public UnitZoneSettings UnitZoneSettings { get; } = new UnitZoneSettings();
    }

    /// <summary>Drawings here keep the default scale of one unit.</summary>
    public class UnitZoneSettings
    {
        /// <summary>
        /// This stub fixes the scale at 1.0 and allows no setting, unlike the Autodesk.Civil API,
        /// where the drawing's scale comes from its unit and zone settings and can be changed.
        /// </summary>
        public double DrawingScale => 1.0;
    }
}
