/*
 * Drives the Civil 3D commands and the corridor elevations dialog against the open test drawing
 * and checks what they print or leave behind. Run, from HostTest, takes a command name and
 * optional typed input and returns the printed text. Some tests edit the drawing's corridors in
 * place before running a command again, so each later Run sees those changes. Layers and Names
 * read back the layer and registered application tables to show what a call created.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Civil3DIL;
using Civil3DIL.CorridorElevation.ViewModel;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Tests
{
    public class Civil3DILTests : HostTest
    {
        /// <summary>
        /// The dialog's expected subassembly order; passing the whole list to CorridorElevations
        /// includes every subassembly.
        /// </summary>
        private static readonly List<string> SubassemblyNames = new List<string> { "RailSlope", "Pavement", "PavementBase" };

        [Fact]
        public void TortadorCivil1WritesItsName()
        {
            // Trim lets surrounding whitespace or a line break around the printed name pass.
            Assert.Equal("TortadorCivil1", Run("TortadorCivil1").Trim());
        }

        [Fact]
        public void SupportWallListsTheHatchAreasOfThePickedProfileView()
        {
            // The typed line names the profile view to pick, and the newline ends that input.
            string output = Run("SupportWall", "PV - Main\n");
            Assert.Contains(" Hatch area name: Cut shape style: Cut Hatch\n" +
                "   Criteria: type: Upper profile: Existing Ground\n" +
                "   Criteria: type: Lower profile: Design\n" +
                " Hatch area name: Fill shape style: Fill Hatch\n", output);
            // With no view picked, nothing about hatch areas is printed.
            Assert.DoesNotContain("Hatch area", Run("SupportWall"));
        }

        [Fact]
        public void RailSlopeReadsEveryStationOfEveryBaselineOfThePickedCorridor()
        {
            // The command name is used as spelled; with no corridor given it still reports no
            // error.
            Assert.DoesNotContain("Error", Run("RailSlopUpdate", "Main Corridor\n"));
            Assert.DoesNotContain("Error", Run("RailSlopUpdate"));

            // A station without a slope, or with fewer than three subassemblies, is passed over;
            // one that is not a number, at the last station of the second baseline, is reached and
            // fails.
            var corridor = (Corridor)CivilApplication.ActiveDocument.CorridorCollection["Main Corridor"].GetObject(OpenMode.ForRead);
            // Clears Parameters[1] of the first subassembly at the first station of the first
            // region.
            corridor.Baselines[0].BaselineRegions[0].AppliedAssemblies[0].GetAppliedSubassemblies()[0].Parameters[1].ValueAsObject = null;
            // Drops the third subassembly at the second station.
            corridor.Baselines[0].BaselineRegions[0].AppliedAssemblies[1].GetAppliedSubassemblies().RemoveAt(2);
            Assert.DoesNotContain("Error", Run("RailSlopUpdate", "Main Corridor\n"));
            corridor.Baselines[1].BaselineRegions[0].AppliedAssemblies.Last().GetAppliedSubassemblies()[0].Parameters[1].ValueAsObject = "steep";
            // The error shows that the loop went on past the stations skipped earlier and reached
            // this last one.
            Assert.Contains("Error", Run("RailSlopUpdate", "Main Corridor\n"));
        }

        [Fact]
        public void CorridorElevationsDialogListsCorridorsSubassembliesLinkCodesAndLayer()
        {
            var viewModel = new MainViewModel();
            // Corridors come in the order of the document's corridor collection.
            Assert.Equal(new[] { "Main Corridor", "Ramp Corridor" }, viewModel.CorridorList.Select(c => c.Name));
            Assert.Equal(SubassemblyNames, viewModel.SubAssemblyList.Select(s => s.Name));
            // "<NONE>" always heads the link codes, ahead of those the selected subassemblies
            // carry.
            Assert.Equal(new[] { "<NONE>", "Top", "Datum", "Pave", "Base" }, viewModel.IncludeCivilLinkCodes);
            // Datum is preselected for inclusion, while exclusion starts at "<NONE>".
            Assert.Equal("Datum", viewModel.SelectedIncludeLink);
            Assert.Equal("<NONE>", viewModel.SelectedExcludeLink);
            Assert.Equal("SEC_ELEV", viewModel.CurrentLayer);

            // Opened again inside a caller's transaction, it leaves that transaction open.
            Transaction outer = TransactionManager.StartTransaction();
            new MainViewModel();
            // Exactly one SEC_ELEV layer exists after the second construction, so opening again
            // adds no duplicate.
            Assert.Single(Layers(), "SEC_ELEV");
            // The view model neither commits nor disposes the caller's transaction.
            Assert.Same(outer, TransactionManager.TopTransaction);
        }

        [Fact]
        public void CorridorElevationsDialogCommandsChangeTheSelections()
        {
            var viewModel = new MainViewModel();
            var changed = new List<string>();
            // Watches only the first subassembly, to count its notifications.
            viewModel.SubAssemblyList[0].PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            viewModel.CorridorSubAssembliesUnSelectAllCMD.Execute(null);
            Assert.All(viewModel.SubAssemblyList, s => Assert.False(s.IsSelected));
            // One entry means the command raised IsSelected exactly once for that item.
            Assert.Equal(new[] { "IsSelected" }, changed);

            viewModel.CorridorUnSelectAllCMD.Execute(null);
            // With no corridor selected, the rebuilt lists are empty and the include link falls
            // back to "<NONE>".
            viewModel.CorridorSelectionChengedCMD.Execute(null);
            Assert.Empty(viewModel.SubAssemblyList);
            Assert.Equal(new[] { "<NONE>" }, viewModel.IncludeCivilLinkCodes);
            Assert.Equal("<NONE>", viewModel.SelectedIncludeLink);

            bool closed = false;
            var message = new MessageViewModel("Select one or more corridors.");
            message.RequestClose += (sender, e) => closed = true;
            // CloseCommand raises RequestClose, which the dialog's view listens for.
            message.CloseCommand.Execute(null);
            Assert.True(closed);
        }

        [Fact]
        public void CorridorElevationsPrepareRegAppAndLayerForIncludedLinks()
        {
            // With Datum given as both the second and third argument, the RDVCORRELEV application
            // is still registered, but ELEV_NONE is never created.
            CivilToolsHelper.CorridorElevations("Main Corridor", "Datum", "Datum", "ELEV_NONE", 1, SubassemblyNames, true);
            Assert.Contains("RDVCORRELEV", Names(Application.DocumentManager.MdiActiveDocument.Database.RegAppTableId));
            Assert.DoesNotContain("ELEV_NONE", Layers());

            // With "<NONE>" as the third argument, the layer is created.
            CivilToolsHelper.CorridorElevations("Main Corridor", "Datum", "<NONE>", "ELEV_FULL", 1, SubassemblyNames, true);
            Assert.Contains("ELEV_FULL", Layers());

            // A list entry that holds the subassembly's name matches it when names may be partial.
            CivilToolsHelper.CorridorElevations("Main Corridor", "Datum", "<NONE>", "ELEV_PART", 1, new List<string> { "Pavement" }, false);
            // Only "Pavement" is listed, yet the layer is still created.
            Assert.Contains("ELEV_PART", Layers());

            // Inside a caller's transaction, which stays open, stations a little off a whole
            // increment through floating-point noise are still sampled.
            var ramp = (Corridor)CivilApplication.ActiveDocument.CorridorCollection["Ramp Corridor"].GetObject(OpenMode.ForRead);
            // With an increment of 1, a station at 20 moves to about 20.000000000001, just off the
            // whole increment.
            ramp.Baselines[0].BaselineRegions[0].AppliedAssemblies.ForEach(a => a.Station += 1e-12);
            Transaction outer = TransactionManager.StartTransaction();
            CivilToolsHelper.CorridorElevations("Ramp Corridor", "Datum", "<NONE>", "ELEV_NOISE", 1, SubassemblyNames, true);
            Assert.Contains("ELEV_NOISE", Layers());
            // The outer transaction is still on top, so the call neither ended nor replaced it.
            Assert.Same(outer, TransactionManager.TopTransaction);
        }

        /// <summary>
        /// Looked up through the active document each time, so it follows whichever drawing is
        /// current.
        /// </summary>
        private static TransactionManager TransactionManager => Application.DocumentManager.MdiActiveDocument.Database.TransactionManager;

        private static IEnumerable<string> Layers() => Names(Application.DocumentManager.MdiActiveDocument.Database.LayerTableId);

        /// <summary>
        /// Opens the table for read and yields each record's name.
        /// </summary>
        private static IEnumerable<string> Names(ObjectId tableId) =>
            ((SymbolTable)tableId.GetObject(OpenMode.ForRead)).Select(id => id.GetObject(OpenMode.ForRead).Name);
    }
}
