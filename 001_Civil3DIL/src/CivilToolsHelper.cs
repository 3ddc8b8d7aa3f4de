/*
 * Finds corridor sections at regular stations and gathers the points of chosen links for elevation
 * labels. CorridorElevations walks each baseline, region and applied assembly of the named
 * corridor. It passes every assembly whose station is a multiple of the alignment's station index
 * increment to OneSectionNew. OneSectionNew keeps only subassemblies accepted by CheckSubList and
 * links accepted by bPave, and collects their points into an OffsetPoints array through AddPoint
 * and ReDim. It then sorts that array by offset and works out label positions on the target layer.
 * The helpers that touch the database join the caller's top transaction when one is open, so the
 * nested calls share one transaction.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
namespace Civil3DIL
{
    public static class CivilToolsHelper
    {
        /// <summary>
        /// cIncLink and cExcLink are link codes handed to bPave, and SubAssList with
        /// chkSubFullNames goes to CheckSubList. Any exception is shown in a message box and not
        /// rethrown, so a caller cannot tell success from failure.
        /// </summary>
        public static void CorridorElevations(string cName, string cIncLink, string cExcLink,
          string cLayer, double textHeight, List<string> SubAssList, bool chkSubFullNames)
        {

            Transaction tr = null;
            ObjectId oCorridorId = ObjectId.Null; // corridor ID
            bool bOpenedtrans = false;
            try
            {
                // Reuses an enclosing transaction when one is open, and commits and disposes only a
                // transaction it started itself, so a caller's transaction is never ended early.
                if (Autodesk.AutoCAD.ApplicationServices.Core.
                    Application.DocumentManager.MdiActiveDocument.Database.
                    TransactionManager.TopTransaction != null)
                {
                    tr = Autodesk.AutoCAD.ApplicationServices.Core.
                    Application.DocumentManager.MdiActiveDocument.Database.
                    TransactionManager.TopTransaction;
                }
                else
                {
                    tr = Autodesk.AutoCAD.ApplicationServices.Core.
                    Application.DocumentManager.MdiActiveDocument.Database.
                    TransactionManager.StartTransaction();
                    bOpenedtrans = true;
                }
                using (bOpenedtrans ? tr : null)
                {

                    BlockTable blockTable = tr.GetObject(Autodesk.AutoCAD.ApplicationServices.Core.
                    Application.DocumentManager.MdiActiveDocument.Database.
                    BlockTableId, OpenMode.ForRead) as BlockTable;

                    BlockTableRecord blockTableRecord =
                    tr.GetObject(blockTable[BlockTableRecord.ModelSpace],
                      OpenMode.ForWrite) as BlockTableRecord;
                    using (blockTableRecord)
                    {
                        CivilDocument oCivDoc = Autodesk.Civil.ApplicationServices.
                          CivilApplication.ActiveDocument;
                        CorridorCollection cColl = oCivDoc.CorridorCollection;
                        // With no corridors in the drawing nothing is read, and a transaction
                        // opened here is still committed.
                        if (cColl.Count > 0)
                        {
                            oCorridorId = cColl[cName];
                            Corridor corridor =
                            oCorridorId.GetObject(OpenMode.ForRead) as Corridor;
                            if (corridor != null)
                            {
                                BaselineCollection baselines = corridor.Baselines;
                                foreach (Baseline baseline in baselines)
                                {
                                    Point3dCollection ptCollTop = new Point3dCollection();
                                    Point3dCollection ptCollBot = new Point3dCollection();
                                    Alignment alignment =
                                                    baseline.AlignmentId.GetObject(OpenMode.ForRead) as Alignment;

                                    // Section spacing comes from the alignment: with an increment
                                    // of 25, assemblies at stations 0, 25, 50 and so on are
                                    // processed and those in between are skipped.
                                    double dGenerateOffset = alignment.StationIndexIncrement;
                                    foreach (BaselineRegion baselineRegion in baseline.BaselineRegions)
                                    {
                                        baselineRegion.SortedStations();
                                        double[] applAssStatA = baselineRegion.AppliedAssemblies.Stations();
                                        int aa = 0;

                                        for (int cX = baselineRegion.AppliedAssemblies.Count; aa < cX; aa++)
                                        {
                                            double aac = applAssStatA[aa];
                                            // Scaling by 100 and rounding compares stations to
                                            // two decimal places, e.g. station 250.00 with
                                            // increment 25 gives 25000 % 2500 = 0, so
                                            // floating-point noise in a station is ignored.
                                            double aacx = Math.Round(aac * 100);
                                            double aacy = Math.Round(dGenerateOffset * 100);
                                            // If the increment rounds to 0, the remainder of a
                                            // division by zero is NaN, which never equals 0, so no
                                            // section is processed.
                                            double aacz = aacx % aacy;

                                            if (aacz == 0)
                                            {
                                                // IndexOf returns the first equal station, so when a
                                                // station appears twice the first assembly at it is
                                                // used.
                                                int nIndex = Array.IndexOf(applAssStatA, aac);

                                                AppliedAssembly appliedAssembly =
                                                 baselineRegion.AppliedAssemblies.GetItemAt(nIndex);

                                                OneSectionNew(tr, blockTableRecord, cName, alignment, baseline,
                                                  appliedAssembly, dGenerateOffset, cIncLink, cExcLink,
                                                  cLayer, textHeight, SubAssList, chkSubFullNames);
                                                appliedAssembly.Dispose();
                                            }
                                        }
                                        baselineRegion.Dispose();
                                    }
                                    baseline.Dispose();
                                }
                                baselines.Dispose();
                            }
                            corridor.Dispose();
                        }
                        cColl.Dispose();
                        oCivDoc.Dispose();
                    }

                    if (bOpenedtrans)
                        tr.Commit();

                }
            }
            catch (Autodesk.Civil.CivilException ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Builds one section's point list from a single applied assembly and lays out label
        /// offsets for it. Exceptions in either stage are shown in a message box and not rethrown.
        /// </summary>
        static void OneSectionNew(Transaction tr, BlockTableRecord blockTableRecord,
string cName, Alignment oAlignment,
Baseline oBaseLine, AppliedAssembly aAssambly, double stepDistance, string cIncLink,
string cExtLink, string cLayer, double textHeight, List<string> SubAssList, bool chkSubFullNames)
        {

            // sectionPoints and nPoints are shared with AddPoint by ref. nPoints is the index of
            // the last filled element, so -1 means empty and the array holds nPoints + 1 entries.
            OffsetPoints[] sectionPoints = null;
            int nPoints = -1;



            ResultBuffer SectionRB = new ResultBuffer();
            // The application name is registered before it goes into the xdata buffer, because
            // xdata naming an unregistered application cannot be attached to an object.
            WriteRegApp("RDVCORRELEV");
            SectionRB.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, "RDVCORRELEV"));
            // Both entries use the registered-application group code: the fixed name first, then
            // the corridor name.
            SectionRB.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, cName));          // name of the corridor



            try
            {
                for (int cc = 0; cc < aAssambly.GetAppliedSubassemblies().Count; cc++)
                {
                    AppliedSubassembly oSub = aAssambly.GetAppliedSubassemblies()[cc];
                    // The subassembly is opened through the shared transaction only to read the
                    // name that the filter tests.
                    Subassembly sSub = (Subassembly)tr.GetObject(oSub.SubassemblyId, OpenMode.ForRead);

                    if (CheckSubList(sSub.Name, SubAssList, chkSubFullNames) == true)
                    {


                        for (int kk = 0; kk < oSub.Links.Count; kk++)
                        {
                            CalculatedLink oLink1 = oSub.Links.ElementAt(kk) as CalculatedLink;
                            {
                                if (oLink1 != null && bPave(oLink1, cIncLink, cExtLink) == true)
                                {
                                    // dAvg becomes the mean offset (the Y of
                                    // station-offset-elevation) of the link's points.
                                    double dAvg = 0;
                                    for (int mm = 0; mm < oLink1.CalculatedPoints.Count; mm++)
                                    {
                                        dAvg = dAvg + oLink1.CalculatedPoints.ElementAt(mm).StationOffsetElevationToBaseline[1];
                                    }
                                    dAvg = dAvg / oLink1.CalculatedPoints.Count;


                                    for (int mm = 0; mm < oLink1.CalculatedPoints.Count; mm++)
                                    {

                                        Point3d mPoint = oLink1.CalculatedPoints.ElementAt(mm).StationOffsetElevationToBaseline;
                                        // The world position is taken from the point before the
                                        // nudge below, while the stored offset takes the nudged
                                        // value.
                                        Point3d selPoint1 = oBaseLine.StationOffsetElevationToXYZ(mPoint);
                                        // Each offset moves 0.000001 toward the link's mean. For
                                        // example, points at offsets 0 and 3.5 average 1.75 and
                                        // are stored as 0.000001 and 3.499999.
                                        if (mPoint[1] > dAvg)
                                        {
                                            mPoint = new Point3d(mPoint.X, mPoint.Y - 0.000001, mPoint.Z);
                                        }
                                        else
                                        {
                                            mPoint = new Point3d(mPoint.X, mPoint.Y + 0.000001, mPoint.Z);
                                        }
                                        // AddPoint drops a point that lies close to one already
                                        // stored.
                                        AddPoint(selPoint1, mPoint, ref sectionPoints, ref nPoints);
                                    }
                                }
                            }
                            oLink1.Dispose();
                        }
                    }
                    oSub.Dispose();
                    sSub.Dispose();
                }
            }
            catch (Autodesk.Civil.CivilException ex)
            {
                // After a failure part way through, the points gathered so far are still sorted
                // and laid out.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }

            // When no point passed the filters, no layer is created and no layout is done.
            if (nPoints == -1)
                return;

            // sorting 
            bool bNoSorting = false;
            // Bubble sort by ascending offset. Passes repeat until one makes no swap, which takes
            // at most one pass per point.
            while (bNoSorting == false)
            {
                bNoSorting = true;
                for (int kk = 1; kk <= nPoints; kk++)
                {
                    if (sectionPoints[kk].dOff < sectionPoints[(kk - 1)].dOff)
                    {
                        OffsetPoints sTemp = sectionPoints[(kk - 1)];
                        OffsetPoints sTemp1 = sectionPoints[kk];

                        sectionPoints[(kk - 1)] = sTemp1;
                        sectionPoints[kk] = sTemp;
                        bNoSorting = false;
                    }
                }
            }


            try
            {
                // Creates the target layer with ACI colour 7, unfrozen, only if it does not exist
                // yet.
                CreateLayer(cLayer, 7, false);


                // Atan(1) is π/4, so these terms are multiples of it. An angle strictly between
                // π/2 and 3π/2 is turned by π. As written, the value starts at π/2 and becomes 2π,
                // which lies outside that range and stays unchanged.
                double dPer90 = Math.Atan(1.0) * 2;
                dPer90 = Math.Atan(1.0) * 8 - (dPer90 - Math.Atan(1.0) * 2);
                if (dPer90 > Math.Atan(1.0) * 2 && dPer90 < Math.Atan(1.0) * 6)
                {
                    dPer90 = dPer90 + Math.Atan(1.0) * 4;
                }

                // -999.0 marks that no left-hand label position has been recorded yet.
                double dLastLeft = -999.0;
                double OffSet = 0.0;

                // The drawing scale sizes all the spacing factors below, so the gaps grow with the
                // scale.
                double dUnitScale = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingScale;

                for (int kk = 0; kk <= nPoints; kk++)
                {
                    // The label moves 0.6 × scale toward the baseline. With scale 1, offset 3.5
                    // gives 2.9 and offset -3.5 gives -2.9.
                    if (sectionPoints[kk].dOff >= 0.0)
                    {
                        OffSet = sectionPoints[kk].dOff - (dUnitScale * 0.6);
                    }
                    else
                    {
                        OffSet = sectionPoints[kk].dOff + (dUnitScale * 0.6);
                    }

                    // If that spot lands within 1.1 × scale of the previous point, the label goes
                    // outward instead. With scale 1, a previous point at 2.0 and offset 3.5, the
                    // spot 2.9 is only 0.9 away, so 4.1 is used.
                    if ((kk > 0) && (Math.Abs(OffSet - sectionPoints[kk - 1].dOff) < (dUnitScale * 1.1)))
                    {
                        OffSet = sectionPoints[kk].dOff + (dUnitScale * 0.6);
                    }

                    // Once dLastLeft holds a real value, a label closer than 1.1 × scale to it is
                    // pushed to 1.2 × scale past it.
                    if ((dLastLeft != -999.0) && (Math.Abs(OffSet - dLastLeft) < (dUnitScale * 1.1)))
                    {
                        OffSet = dLastLeft + (dUnitScale * 1.2);
                    }
                }

            }
            catch (Autodesk.Civil.CivilException ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }


        }// void OneSectionNew()

        /// <summary>
        /// Adds a registered-application record only when the name is absent, so repeated calls
        /// with the same name add nothing. It joins the top transaction or starts and commits its
        /// own.
        /// </summary>
        public static void WriteRegApp(string cName)
        {
            bool bOpenedtrans = false;
            Transaction tr = null;
            if (Autodesk.AutoCAD.ApplicationServices.Core.
            Application.DocumentManager.MdiActiveDocument.Database.
            TransactionManager.TopTransaction != null)
            {
                tr = Autodesk.AutoCAD.ApplicationServices.Core.
                Application.DocumentManager.MdiActiveDocument.Database.
                TransactionManager.TopTransaction;
            }
            else
            {
                tr = Autodesk.AutoCAD.ApplicationServices.Core.
                Application.DocumentManager.MdiActiveDocument.Database.
                TransactionManager.StartTransaction();
                bOpenedtrans = true;
            }
            using (bOpenedtrans ? tr : null)
            {
                RegAppTable rt = (RegAppTable)tr.GetObject(Autodesk.AutoCAD.ApplicationServices.Core.
                      Application.DocumentManager.MdiActiveDocument.Database.
                      RegAppTableId, OpenMode.ForRead);



                // Check if there is already a regapp table record with this name,
                // if not, add it to the table.
                if (!rt.Has(cName))
                {
                    // The table is opened for write only when a record must be added, then
                    // downgraded before the new record joins the transaction.
                    rt.UpgradeOpen();
                    RegAppTableRecord rec = new RegAppTableRecord();
                    rec.Name = cName;
                    rt.Add(rec);
                    rt.DowngradeOpen();
                    tr.AddNewlyCreatedDBObject(rec, true);
                }
                if (bOpenedtrans)
                    tr.Commit();


            }
        }

        /// <summary>
        /// Compares names without regard to case and returns false for an empty list. In full-name
        /// mode the names must be equal. Otherwise a list entry containing the subassembly name
        /// matches: entry "LANEOUTSIDE" accepts subassembly "LANE", but entry "LANE" does not
        /// accept "LANEOUTSIDE".
        /// </summary>
        private static bool CheckSubList(string cSubName, List<string> SubAssList, bool chkSubFullNames)
        {

            bool retValue = false;
            foreach (string cComp1 in SubAssList)
            {
                string cComp = cComp1.ToUpper();
                cSubName = cSubName.ToUpper();
                if (chkSubFullNames == true)
                {
                    if (cSubName == cComp)
                    {
                        retValue = true;
                        break;
                    }
                }
                else
                {
                    if (cComp.IndexOf(cSubName) >= 0)
                    {
                        retValue = true;
                        break;
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Returns true when one of the link's codes equals cIncLink, ignoring case, and none
        /// equals cExcLink. The exclusion is checked second, so a link carrying both codes is
        /// rejected.
        /// </summary>
        private static bool bPave(CalculatedLink oLink1, string cIncLink, string cExcLink)
        {
            bool bRetVal = false;
            for (int cc = 0; cc < oLink1.CorridorCodes.Count; cc++)
            {
                if (oLink1.CorridorCodes.ElementAt(cc).ToUpper() == cIncLink.ToUpper())
                {
                    bRetVal = true;
                    break;
                }
            }
            for (int cc = 0; cc < oLink1.CorridorCodes.Count; cc++)
            {
                if (oLink1.CorridorCodes.ElementAt(cc).ToUpper() == cExcLink.ToUpper())
                {
                    bRetVal = false;
                    break;
                }
            }
            return bRetVal;
        }



        /// <summary>
        /// Appends a point unless a stored one lies within 0.15 in offset and 0.01 in elevation. On
        /// the first call the point is stored, then the loop matches it against itself and returns,
        /// so it is kept once. Each append copies the whole array through ReDim.
        /// </summary>
        private static void AddPoint(Point3d worldPoint, Point3d sectionPoint, ref OffsetPoints[] sectionPoints, ref int lPoints)
        {
            if (lPoints == -1)
            {
                lPoints++;
                sectionPoints = ReDim(sectionPoints, lPoints + 1);
                sectionPoints[lPoints].dx = worldPoint.X;
                sectionPoints[lPoints].dy = worldPoint.Y;
                sectionPoints[lPoints].dZ = worldPoint.Z;
                sectionPoints[lPoints].dOff = sectionPoint.Y;
            }
            for (int kk = 0; kk <= lPoints; kk++)
            {
                if ((Math.Abs(sectionPoints[kk].dOff - sectionPoint.Y) < 0.15) &&
               (Math.Abs(sectionPoints[kk].dZ - worldPoint.Z) < 0.01))
                {
                    return;
                }
            }
            lPoints++;
            sectionPoints = ReDim(sectionPoints, lPoints + 1);
            sectionPoints[lPoints].dx = worldPoint.X;
            sectionPoints[lPoints].dy = worldPoint.Y;
            sectionPoints[lPoints].dZ = worldPoint.Z;
            sectionPoints[lPoints].dOff = sectionPoint.Y;


        }

        /// <summary>
        /// Returns a new array of length len holding all old elements in order. len must be at
        /// least the old length, or the copy runs past the end and throws. A null input gives an
        /// array of default structs.
        /// </summary>
        private static OffsetPoints[] ReDim(OffsetPoints[] sectionPoints, int len)
        {
            OffsetPoints[] newPointsArray = new OffsetPoints[len];
            if (sectionPoints != null)
            {
                for (int kk = 0; kk < sectionPoints.Length; kk++)
                {
                    newPointsArray[kk] = sectionPoints[kk];
                }
            }
            return newPointsArray;

        }


        /// <summary>
        /// Leaves an existing layer untouched. A new layer ends up with ACI colour `color`, because
        /// the colour 1 set first is replaced after the record is added, and with the given frozen
        /// state.
        /// </summary>
        private static void CreateLayer(string name, int color = 7, bool isFrozen = false)
        {
            try
            {
                bool isOpenedNewTransaction = false;
                Transaction tr;
                if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.TopTransaction != null)
                {
                    tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.TopTransaction;
                }
                else
                {
                    tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction();
                    isOpenedNewTransaction = true;
                }

                using (isOpenedNewTransaction ? tr : null)
                {
                    // Open the Layer table for read
                    LayerTable acLyrTbl;
                    acLyrTbl = tr.GetObject(Autodesk.AutoCAD.ApplicationServices.Core.
                                                                                               Application.DocumentManager.MdiActiveDocument.Database.LayerTableId,
                                                                 OpenMode.ForRead) as LayerTable;

                    // Create our new layer table record...

                    if (acLyrTbl.Has(name) == false)
                    {
                        LayerTableRecord acLyrTblRec = new LayerTableRecord();

                        // Assign the layer the ACI color 1 and a name
                        acLyrTblRec.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 1);
                        acLyrTblRec.Name = name;
                        // Upgrade the Layer table for write
                        acLyrTbl.UpgradeOpen();

                        // Append the new layer to the Layer table and the transaction
                        acLyrTbl.Add(acLyrTblRec);
                        tr.AddNewlyCreatedDBObject(acLyrTblRec, true);
                        acLyrTblRec.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, (short)color);
                        acLyrTblRec.IsFrozen = isFrozen;
                    }
                    if (isOpenedNewTransaction == true)
                        tr.Commit();
                }
            }
            catch (Autodesk.Civil.CivilException ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// dx, dy and dZ hold a link point's world coordinates, and dOff holds its offset from the
        /// baseline, which is the key for sorting, duplicate checks and label spacing.
        /// </summary>
        struct OffsetPoints
        {
            public Double dx, dy, dZ, dOff;
        }
    }
}
