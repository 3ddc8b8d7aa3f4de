/*
 * Reports the hatch areas of one user-picked profile view on the command line, and all of that
 * work runs in the constructor. It asks CivilDBAccess for the picked view. When exactly one view
 * comes back, it prints each hatch area's name and shape style, then the boundary type and profile
 * name of each of that area's criteria. A cancelled pick prints nothing.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Civil3DIL.Core.BaseVM;
using Civil3DIL.Core.CivilWrappers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Civil3DIL.Calculation.ViewModel
{
    public class SupprortWallViewModel : BaseViewModel
    {
        private CivilDBAccess _civilDBAccess = null;
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public CivilDBAccess CivilDBAccess
        {
            get
            {
                if (_civilDBAccess is null)
                {
                    _civilDBAccess = new CivilDBAccess();
                }

                return _civilDBAccess; }
        }

        public SupprortWallViewModel()
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var editor = doc.Editor;
            var civilDoc = CivilApplication.ActiveDocument;
            List<ProfileView> profileViews = CivilDBAccess.GetProfileViewsByUser(OpenMode.ForRead);
            // GetProfileViewsByUser returns zero or one view, and zero means the pick was
            // cancelled or failed.
            if (profileViews.Count == 1)
            {
                var profileView = profileViews.ElementAt(0);

                editor.WriteMessage("\nHatch areas defined in this profile view: \n");
                foreach (ProfileHatchArea hatchArea in profileView.HatchAreas)
                {
                    editor.WriteMessage(" Hatch area name: " + hatchArea.Name + " shape style: " + hatchArea.ShapeStyleName + "\n");

                    foreach (ProfileCriteria criterion in hatchArea.Criteria)
                    {
                        editor.WriteMessage(String.Format("   Criteria: type: {0} profile: {1}\n", criterion.BoundaryType.ToString(), criterion.ProfileName));
                    }

                }
            }
        }
    }
}
