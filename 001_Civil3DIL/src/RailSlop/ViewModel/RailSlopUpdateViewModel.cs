/*
 * The view model's constructor does all the work. It obtains a corridor through CivilDBAccess with
 * the prompt "Corridor" and returns if none comes back. It then visits each sorted station of each
 * baseline, takes the applied assembly there and reads the second parameter of its first
 * subassembly. The second and third subassemblies are picked up when that value is present.
 */
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Civil3DIL.Core.BaseVM;
using Civil3DIL.Core.CivilWrappers;


namespace Civil3DIL.RailSlop.ViewModel
{
    public class RailSlopUpdateViewModel : BaseViewModel
    {
        private CivilDBAccess _civilDBAccess;
        /// <summary>
        /// Created on first use and reused after that.
        /// </summary>
        public CivilDBAccess CivilDBAccess
        {
            get
            {
                if (_civilDBAccess == null)
                {
                    _civilDBAccess = new CivilDBAccess();
                }
                return _civilDBAccess;
            }
        }

        public RailSlopUpdateViewModel()
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices
              .Core.Application.DocumentManager.MdiActiveDocument.Editor;
            CivilDocument cDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;

            var corridor = CivilDBAccess.GetTypedElementByUser<Corridor>(OpenMode.ForRead, "Corridor") as Corridor;
            if (corridor == null)
            {
                return;
            }

            var baselines = corridor.Baselines;

            foreach (Baseline baseline in baselines)
            {
                var baselineStations=baseline.SortedStations();

                // SortedStations returns every station of the baseline, so each one is visited in
                // order.
                foreach (double station in baselineStations)
                {
                    var appliedAssambly = baseline.GetAppliedAssemblyAtStation(station);
                    var subAssemblies = appliedAssambly.GetAppliedSubassemblies().ToArray();
                    // Assumes the rail slope subassembly comes first and the pavement layers
                    // second and third; a station with fewer subassemblies is passed over.
                    if (subAssemblies.Length < 3)
                        continue;
                    var railSlopeAS=subAssemblies[0];
                    var parametrName = railSlopeAS.Parameters[1].KeyName;
                    var parametrValue = railSlopeAS.Parameters[1].ValueAsObject;

                    if (parametrValue != null)
                    {
                        // The unboxing cast throws InvalidCastException when the parameter holds
                        // something other than a double.
                        var value = (double) parametrValue;
                        var pavement = subAssemblies[1];
                        var pavementBase = subAssemblies[2];
                    }
                }
            }



        }

    }
}
