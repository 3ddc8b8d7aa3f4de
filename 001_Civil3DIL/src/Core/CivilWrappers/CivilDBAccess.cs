/*
 * Wraps reads and writes on the active drawing's database and Civil 3D document: layers,
 * registered applications, xdata, corridors, subassemblies, profile views and user entity picks.
 * Every method first calls GetTransaction and wraps the result in using (owned ? tr : null). A
 * method therefore commits and disposes only a transaction it started itself, and otherwise works
 * inside the caller's open top transaction. Methods that open objects through ObjectId.GetObject
 * rely on that top transaction being present. The xdata methods share one string format built by
 * ArgsToString: CreateXData packs it into a result buffer, and DeleteByXData erases entities whose
 * stored string equals it.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
namespace Civil3DIL.Core.CivilWrappers
{
    /// <summary>
    /// Holds no fields, so one instance can serve any number of calls, and each call looks up the
    /// active document afresh.
    /// </summary>
    public class CivilDBAccess
    {
        /// <summary>
        /// Appends the given text to model space of the active drawing and registers it with the
        /// transaction. The text must be a new object that does not already belong to a database.
        /// </summary>
        public void InsertText(DBText textToInsert)
        {
            var transactionCommit = false;
            var tr = GetTransaction(ref transactionCommit);
            // A null using target is legal in C#. When the transaction is borrowed, nothing is
            // disposed here, and commit and disposal are left to its owner.
            using (transactionCommit ? tr : null)
            {
                var currentDrawing = Application.DocumentManager.MdiActiveDocument.Database;
                var blockTable = tr.GetObject(currentDrawing.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Model space is opened for write because AppendEntity changes the record, while
                // the block table is only read for the lookup.
                var blockTableRecordObject = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                blockTableRecordObject.AppendEntity(textToInsert);
                // AddNewlyCreatedDBObject lets the transaction manage the new entity, so the
                // entity is committed or rolled back along with it.
                tr.AddNewlyCreatedDBObject(textToInsert, true);
                if (transactionCommit)
                    tr.Commit();
            }
        }
        /// <summary>
        /// Makes sure appName is registered, then returns a two-value buffer: the application name
        /// followed by the args joined by ArgsToString. The buffer is not attached to any object
        /// here; the caller does that. For args ["1","2"] the stored string is "1,2".
        /// </summary>
        public ResultBuffer CreateXData(string appName, List<string> args)
        {
            var transactionCommit = false;
            var tr = GetTransaction(ref transactionCommit);
            using (transactionCommit ? tr : null)
            {
                var db = HostApplicationServices.WorkingDatabase;
                var regAppTableObj = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
                // Xdata can only be attached under a registered application name, so a missing
                // name is added first, and only in that case is the table reopened for write.
                if (!regAppTableObj.Has(appName))
                {
                    using (var regAppTableRecordObj = new RegAppTableRecord())
                    {
                        regAppTableRecordObj.Name = appName;
                        regAppTableObj.UpgradeOpen();
                        regAppTableObj.Add(regAppTableRecordObj);
                        tr.AddNewlyCreatedDBObject(regAppTableRecordObj, true);
                    }
                }

                var values = new ResultBuffer(
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, ArgsToString(args)));
                // Committing before the return still hands back the buffer, since a ResultBuffer
                // lives in memory and not in the database.
                if (transactionCommit)
                    tr.Commit();
                return values;
            }
        }
        /// <summary>
        /// Joins the strings with commas, with no spaces and no trailing comma. ["a","b","c"] gives
        /// "a,b,c", a single item gives itself, and an empty list gives an empty string. Commas
        /// inside items are not escaped, so ["a,b"] and ["a","b"] give the same text.
        /// </summary>
        private string ArgsToString(List<string> args)
        {
            string argsToString = string.Empty;
            for (int i = 0; i < args.Count; i++)
            {
                // Only the last index gets no separator, so there is always one separator fewer
                // than there are items.
                if (i == args.Count - 1)
                {
                    argsToString += args.ElementAt(i);
                }
                else
                {
                    argsToString += args.ElementAt(i) + ",";
                }
            }
            return argsToString;
        }
        /// <summary>
        /// Finds every entity in the active document that carries xdata for appName and erases
        /// those whose ASCII string entry equals the joined args. This removes entities tagged
        /// through CreateXData with the same name and args. Any exception is caught and shown in a
        /// message box instead of propagating to the caller.
        /// </summary>
        public void DeleteByXData(string appName, List<string> args)
        {
            try
            {
                string dataToDelete = ArgsToString(args);
                Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
                TypedValue typedValue = new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName);
                // A filter on the registered application name alone matches any entity with xdata
                // under that name, whatever its values. The string comparison is done afterwards,
                // object by object.
                SelectionFilter filter = new SelectionFilter(new[] { typedValue });
                PromptSelectionResult psr = editor.SelectAll(filter);
                // If the selection status is anything but OK, the method returns with nothing
                // erased.
                if (psr.Status != PromptStatus.OK) return;
                ObjectId[] objectIds = psr.Value.GetObjectIds();
                Database db = Application.DocumentManager.MdiActiveDocument.Database;
                var transactionCommit = false;
                var tr = GetTransaction(ref transactionCommit);
                using (transactionCommit ? tr : null)
                {
                    foreach (ObjectId id in objectIds)
                    {
                        // The true argument allows erased objects to be opened, so an id of an
                        // already erased object does not throw here.
                        DBObject obj = tr.GetObject(id, OpenMode.ForWrite, true);
                        ResultBuffer rb = obj.GetXDataForApplication((string)typedValue.Value);
                        if (rb == null) continue;
                        ResultBufferEnumerator re = rb.GetEnumerator();
                        while (re.MoveNext())
                        {
                            TypedValue value = re.Current;
                            // Only ASCII string entries are compared, and only a full match of the
                            // comma-joined text counts. With args ["1","2"], a stored "1,2"
                            // matches, but "1,2,3" or "2,1" does not.
                            if (value.TypeCode != (int)DxfCode.ExtendedDataAsciiString || value.Value.ToString() != dataToDelete) continue;
                            obj.Erase(true);
                        }
                    }
                    if (transactionCommit) tr.Commit();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Collects the name of every layer record in the layer table, in the order the table
        /// enumerates them.
        /// </summary>
        public List<string> GetDocumentLayersNames()
        {
            List<string> fileLayerList = new List<string>();
            var transactionCommit = false;
            var tr = GetTransaction(ref transactionCommit);
            using (transactionCommit ? tr : null)
            {
                var lyrDictionary = tr.GetObject(Application.DocumentManager.MdiActiveDocument.Database.LayerTableId, OpenMode.ForRead) as LayerTable;
                foreach (var layerId in lyrDictionary)
                {
                    var layer = tr.GetObject(layerId, OpenMode.ForWrite) as LayerTableRecord;
                    fileLayerList.Add(layer.Name);
                }
                if (transactionCommit) tr.Commit();
            }
            return fileLayerList;
        }
        /// <summary>
        /// Adds a layer with the given ACI color and frozen state if no layer of that name exists.
        /// An existing layer is left unchanged, including its color and frozen state. With the
        /// defaults, the new layer gets color 7 and is not frozen.
        /// </summary>
        public void CreateLayer(string name, int colorNum = 7, bool isFrozen = false)
        {
            var transactionCommit = false;
            var tr = GetTransaction(ref transactionCommit);
            using (transactionCommit ? tr : null)
            {
                LayerTable acLyrTbl;
                acLyrTbl = tr.GetObject(Application.DocumentManager.MdiActiveDocument.Database.LayerTableId, OpenMode.ForRead) as LayerTable;
                if (!acLyrTbl.Has(name))
                {
                    LayerTableRecord acLyrTblRec = new LayerTableRecord();
                    acLyrTblRec.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 1); // set it to red so setting the color index works later
                    // Assign the layer properties
                    acLyrTblRec.Name = name;

                    acLyrTbl.UpgradeOpen();
                    acLyrTbl.Add(acLyrTblRec);
                    tr.AddNewlyCreatedDBObject(acLyrTblRec, true);
                    // The final color is set after the record has joined the table and the
                    // transaction, and colorNum is narrowed to short for the ACI index.
                    acLyrTblRec.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, (short)colorNum);
                    acLyrTblRec.IsFrozen = isFrozen;
                }

                // Save the new object to the database
                if (transactionCommit)
                    tr.Commit();
            }
        }

        /// <summary>
        /// Opens the object for the id in the given mode through ObjectId.GetObject, which works
        /// inside the database's top transaction. That is why GetTransaction is called first, even
        /// though tr is not used directly.
        /// </summary>
        public object GetObjectById(OpenMode mode, ObjectId oId)
        {
            object obj = new object();
            var transactionCommit = false;
            var tr = GetTransaction(ref transactionCommit);
            using (transactionCommit ? tr : null)
            {
                obj = oId.GetObject(mode);
                if (transactionCommit)
                    tr.Commit();
            }
            return obj;
        }
        /// <summary>
        /// Gathers the distinct link codes of the given subassemblies, in first-seen order. For
        /// example, links coded ["Top","Datum"] and ["Top","Pave"] yield ["Top","Datum","Pave"].
        /// Each subassembly is reopened for read through its ObjectId rather than used as passed.
        /// </summary>
        public List<string> GetLinkCodes(List<Subassembly> subAssemblyList)
        {
            List<string> linkCodes = new List<string>();
            var transactionCommit = false;
            var tr = GetTransaction(ref transactionCommit);
            using (transactionCommit ? tr : null)
            {

                foreach (var item in subAssemblyList)
                {
                    ObjectId subAssemblyId = item.ObjectId;
                    var subAssemblyObject = subAssemblyId.GetObject(OpenMode.ForRead) as Subassembly;

                    foreach (var link in subAssemblyObject.Links)
                    {
                        foreach (var code in link.Codes)
                        {
                            // List.Contains is a linear scan, so the cost of each check grows with
                            // the number of codes already collected.
                            if (!linkCodes.Contains(code))
                            {
                                linkCodes.Add(code);
                            }
                        }
                    }
                }

                if (transactionCommit)
                    tr.Commit();
            }
            return linkCodes;
        }

        /// <summary>
        /// Opens every corridor id in the active Civil document in the given mode and returns those
        /// that open as a Corridor. Ids for which the cast yields null are skipped, and an empty
        /// collection gives an empty list.
        /// </summary>
        public List<Corridor> GetCorridors(OpenMode mode)
        {
            List<Corridor> corridors = new List<Corridor>();
            var transactionCommit = false;
            var tr = GetTransaction(ref transactionCommit);
            using (transactionCommit ? tr : null)
            {

                var civilDoc = CivilApplication.ActiveDocument;
                var corridorCollection = civilDoc.CorridorCollection;
                for (int i = 0; i < corridorCollection.Count; i++)
                {
                    var corridorId = corridorCollection[i];
                    Corridor corridor = corridorId.GetObject(mode) as Corridor;
                    if (corridor != null)
                    {
                        corridors.Add(corridor);
                    }
                }
                corridorCollection.Dispose();
                civilDoc.Dispose();
                if (transactionCommit)
                    tr.Commit();
            }
            return corridors;
        }
        /// <summary>
        /// Prompts for one entity of class T, using objectTypeName in the prompt and reject
        /// messages. Returns the entity opened in mode, or null if the user cancels or the pick
        /// fails.
        /// </summary>
        public Entity GetTypedElementByUser<T>(OpenMode mode, string objectTypeName = "")
        {
            Entity entity = null;
            var transactionCommit = false;
            var tr = GetTransaction(ref transactionCommit);
            using (transactionCommit ? tr : null)
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                var editor = doc.Editor;
                var civilDoc = CivilApplication.ActiveDocument;

                PromptEntityOptions peo = new PromptEntityOptions(string.Format("\nSelect {0}. ", objectTypeName));
                peo.SetRejectMessage(string.Format("\nObject must be {0}\n. ", objectTypeName));
                // With exactMatch set to false, classes derived from T are accepted as well.
                peo.AddAllowedClass(typeof(T), false);
                PromptEntityResult per = editor.GetEntity(peo);
                // The early return leaves the using block, so an owned transaction is disposed
                // uncommitted, which aborts it. Nothing has been changed at that point.
                if (per.Status != PromptStatus.OK)
                {
                    return entity;
                }
                ObjectId entityId = per.ObjectId;
                entity = entityId.GetObject(mode) as Entity;

                if (transactionCommit)
                    tr.Commit();
            }
            return entity;
        }
        /// <summary>
        /// Uses the same prompt flow as GetTypedElementByUser, fixed to ProfileView. It returns a
        /// list holding the picked view, or an empty list on cancel, so Count is only ever 0 or 1.
        /// </summary>
        public List<ProfileView> GetProfileViewsByUser(OpenMode mode)
        {
            List<ProfileView> profileViews = new List<ProfileView>();
            var transactionCommit = false;
            var tr = GetTransaction(ref transactionCommit);
            using (transactionCommit ? tr : null)
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                var editor = doc.Editor;
                var civilDoc = CivilApplication.ActiveDocument;

                PromptEntityOptions peo = new PromptEntityOptions("\nSelect a profile view");
                peo.SetRejectMessage("\nObject must be a profile view.\n");
                peo.AddAllowedClass(typeof(ProfileView), false);
                PromptEntityResult per = editor.GetEntity(peo);
                if (per.Status != PromptStatus.OK)
                {
                    return profileViews;
                }
                ObjectId profileViewId = per.ObjectId;
                ProfileView profileView = profileViewId.GetObject(mode) as ProfileView;
                if (profileView != null)
                {
                    profileViews.Add(profileView);
                }
                civilDoc.Dispose();

                if (transactionCommit)
                    tr.Commit();
            }
            return profileViews;
        }
        /// <summary>
        /// Walks each corridor's baselines, baseline regions, applied assemblies and applied
        /// subassemblies, and returns each distinct subassembly once, in first-seen order. Every id
        /// must open as a Corridor, since corridorObject is used without a null check.
        /// </summary>
        public List<Subassembly> GetSubAssemblies(List<ObjectId> cooridorsIds, OpenMode mode)
        {
            List<Subassembly> subassemblies = new List<Subassembly>();
            List<ObjectId> addedObjectIDs = new List<ObjectId>();
            var transactionCommit = false;
            var tr = GetTransaction(ref transactionCommit);
            using (transactionCommit ? tr : null)
            {
                foreach (var corridorId in cooridorsIds)
                {
                    var corridorObject = corridorId.GetObject(mode) as Corridor;
                    var baseLines = corridorObject.Baselines;
                    foreach (var baseLine in baseLines)
                    {
                        var baseLineRegions = baseLine.BaselineRegions;
                        foreach (var baseLineRegion in baseLineRegions)
                        {
                            var appliedAssemblies = baseLineRegion.AppliedAssemblies;
                            foreach (var appliedAssembly in appliedAssemblies)
                            {
                                var assemblySubAssemblies = appliedAssembly.GetAppliedSubassemblies();
                                foreach (AppliedSubassembly subassembly in assemblySubAssemblies)
                                {
                                    // An exception while reading one applied subassembly is
                                    // swallowed, so that item is skipped and the walk goes on.
                                    try
                                    {
                                        ObjectId subassemblyId = subassembly.SubassemblyId;
                                        // Tracking ids, not objects, keeps a subassembly that is
                                        // shared by several regions or corridors from being added
                                        // twice.
                                        if (!addedObjectIDs.Contains(subassemblyId))
                                        {
                                            addedObjectIDs.Add(subassemblyId);
                                            var subassemblyObject = subassemblyId.GetObject(mode) as Subassembly;
                                            subassemblies.Add(subassemblyObject);
                                        }
                                    }
                                    catch (Exception)
                                    {

                                    }
                                }
                            }

                        }

                        var baseAssemblyIndex = baseLine.GetAppliedAssemblyAtIndex(0);
                        ObjectId baseId = baseLine.AlignmentId;
                        var alignment = baseId.GetObject(OpenMode.ForRead) as Alignment;
                    }

                }
                if (transactionCommit)
                    tr.Commit();
            }

            return subassemblies;
        }

        /// <summary>
        /// Opens every id in the Civil document's subassembly collection in the given mode, in
        /// collection order.
        /// </summary>
        public List<Subassembly> GetSubAssemblies(OpenMode mode)
        {
            //Get all SubAssemblies in the document
            List<Subassembly> subassemblies = new List<Subassembly>();
            var transactionCommit = false;
            var tr = GetTransaction(ref transactionCommit);
            using (transactionCommit ? tr : null)
            {

                var civilDoc = CivilApplication.ActiveDocument;
                var subAssemblyCollection = civilDoc.SubassemblyCollection;
                for (int i = 0; i < subAssemblyCollection.Count; i++)
                {
                    var subAssemblyId = subAssemblyCollection[i];
                    var subAssembly = subAssemblyId.GetObject(mode) as Subassembly;
                    subassemblies.Add(subAssembly);
                }
                subAssemblyCollection.Dispose();
                civilDoc.Dispose();
                if (transactionCommit)
                    tr.Commit();
            }

            return subassemblies;
        }

        /// <summary>
        /// Reuses the top transaction if one exists so nested calls do not commit partial work;
        /// transactionCommit tells the caller whether it owns, and must commit and dispose, the
        /// returned transaction.
        /// </summary>
        public Transaction GetTransaction(ref bool transactionCommit)
        {
            Transaction transaction;
            // The active document is read again on each call, so the transaction belongs to
            // whichever drawing is active at call time.
            if (Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.TopTransaction != null)
            {
                transaction = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.TopTransaction;
                transactionCommit = false;
            }
            else
            {
                transaction = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction();
                transactionCommit = true;
            }
            return transaction;
        }

        /// <summary>
        /// Registers p as an application name in the active drawing if it is not already there.
        /// This is the same registration CreateXData does, but nothing is returned.
        /// </summary>
        public void WriteRegApp(string p)
        {
            var transactionCommit = false;
            var tr = GetTransaction(ref transactionCommit);
            using (transactionCommit ? tr : null)
            {
                RegAppTable rat;
                rat = tr.GetObject(Application.DocumentManager.MdiActiveDocument.Database.RegAppTableId, OpenMode.ForRead) as RegAppTable;
                if (!rat.Has(p))
                {

                    rat.UpgradeOpen();

                    RegAppTableRecord ratr = new RegAppTableRecord();
                    ratr.Name = p;
                    rat.Add(ratr);

                    // The table is downgraded to read right after the add, and the new record is
                    // then handed to the transaction.
                    rat.DowngradeOpen();
                    tr.AddNewlyCreatedDBObject(ratr, true);
                }
                if (transactionCommit)
                    tr.Commit();
            }
        }
    }
}
