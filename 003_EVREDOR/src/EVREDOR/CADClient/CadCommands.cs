/*
 * Registers the plugin's AutoCAD commands and Lisp functions: an about box, a registration dialog
 * shown in a WinForms host, and a main command that runs a verification sequence before queuing a
 * script load. The main command checks a master lock against the assembly build date and a licence
 * value, then falls back to checks on the active drawing. It passes any resulting message to
 * "talvilinclientaction" through LispFuns.RunCmd. The script load is skipped only when
 * verification passed but execution permission is refused, or when an exception occurs. Dialogs
 * are built by SetHostViewChild and shown by ShowModelessDialog, owned by the AutoCAD main window.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using CommandLine.Utils;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using EVREDOR.COM;
using EVREDOR.COM.Helpers;
using EVREDOR.COM.PL.Model;
using EVREDOR.COM.PL.ViewModels;
using EVREDOR.COM.PL.Views;
using EVREDOR.COM.Pub;
using System.Diagnostics;
using CADApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace EVREDOR.CADClient
{
    public class CadCommands : IAutoCAD
    {
        [LispFunction("talvilinexists")]
        public ResultBuffer IsTalvilinExists(ResultBuffer args)
        {
            // Returns the argument buffer unchanged, so Lisp receives back exactly what it passed
            // in.
            return args;
        }

        /// <summary>
        /// ShowPluginDialog uses this same name at the start of the strings it hands to
        /// LispFuns.RunCmd, with a TEXT"..." argument.
        /// </summary>
        [LispFunction("talvilinclientaction")]
        public ResultBuffer TalvilinClientAction(ResultBuffer args)
        {
            return args;
        }

        /// <summary>
        /// Exposed both as a Lisp function and as a modal command in the "talvilin" group. If
        /// GetMsgDetails returns an empty string, nothing is shown. Any exception, from building
        /// the text or from showing it, ends in the outer catch, which shows a fixed message
        /// instead.
        /// </summary>
        [LispFunction("TekenPLUSAbout")]
        [CommandMethod("talvilin", "TekenPLUSAbout", CommandFlags.Modal)]
        public void ShowAboutDialog()
        {
            try
            {
                string msg = MsgHelper.GetMsgDetails();
                try
                {
                    if (!string.IsNullOrEmpty(msg))
                    {
                        AppUtils.ShowDialog(msg, true, false);
                    }
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            catch (System.Exception)
            {

                AppUtils.ShowDialog("About Section Val can not invoke. Please Re open the CAD Client and Try again!", true, false);
            }
        }

        /// <summary>
        /// Creates a titled host, fills it with the view without the ignore field list, and shows
        /// it modeless. On failure, the stack trace is shown and the exception is rethrown, so
        /// AutoCAD also sees it.
        /// </summary>
        [CommandMethod("talvilin", "tcadclientreg", CommandFlags.Modal)]
        public void ShowPluginDialogReg()
        {
            try
            {
                WinFormDialogHost winFormDialogHost = new WinFormDialogHost();
                winFormDialogHost.Text = "EVREDOR";
                // A non-null host is passed, so the centring in CreateHostWindow is not used here.
                // A failed view setup throws to the catch below.
                SetHostViewChild(winFormDialogHost, false);
                ShowModelessDialog(winFormDialogHost);
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.StackTrace, "Dialog Show Error...",
                 MessageBoxButton.OK, MessageBoxImage.Information);
                throw;
            }
        }

        /// <summary>
        /// CommandFlags.Session runs this in application context rather than in a single document's
        /// command context.
        /// </summary>
        [CommandMethod("talvilin", "tcadclient", CommandFlags.Session)]
        public void ShowPluginDialog()
        {
            try
            {
                Document doc = CADApp.DocumentManager.MdiActiveDocument;
                bool isClientActionDone = false;
                bool isVerificationOk = false;

                // If the master lock does not settle the matter and both drawing checks pass, this
                // initial text is never replaced, so it is still sent to the client action.
                string promtMsg = "Security Verification is not active";

                {
                    #region -+- verification -+-
                    bool isMasterLock = MasterLock.Verify();
                    Assembly a = Assembly.GetExecutingAssembly();
                    BuildVersion obc = BuildVersion.LoadBuildVersion(a);

                    // The master lock is accepted only when the build date is not later than
                    // iHistory.GetLicense(). In that case the client action runs here with
                    // VerificationMsg5, and isClientActionDone stops a second send below. A later
                    // build date resets isMasterLock to false so the drawing checks run.
                    if(isMasterLock)
                    {
                        isMasterLock = false;

                        if (obc.BuildDate > iHistory.GetLicense())
                        {

                        }
                        else
                        {
                            isMasterLock = true;
                            isClientActionDone = true;
                            promtMsg = EVREDOR.COM.Helpers.MsgHelper.VerificationMsg5();
                            string mydt = "TEXT\"" + promtMsg + "\"";
                            LispFuns.RunCmd("talvilinclientaction " + mydt);
                        }
                    }
                    
                    if(!isMasterLock)
                    {
                        // Checks run in this order: missing table data gives VerificationMsg3. A
                        // failed InitTest picks VerificationMsg2 when online, VerificationMsg4
                        // when offline and the current month equals CurrentMonth, and
                        // VerificationMsg otherwise. For example, offline in March with
                        // CurrentMonth 3 gives VerificationMsg4.
                        if (!TCryptocurrency.GetTableData(doc))
                        {
                            promtMsg = EVREDOR.COM.Helpers.MsgHelper.VerificationMsg3();
                        }
                        else if (!TCryptocurrency.InitTest(doc, doc.Database.Filename))
                        {

                            if (DatabaseAccess.GetInstance().IsInternetAvailable())
                                promtMsg = EVREDOR.COM.Helpers.MsgHelper.VerificationMsg2();
                            else if ((int)DateTime.Now.Month == (int)DatabaseAccess.GetInstance().CurrentMonth)
                                promtMsg = EVREDOR.COM.Helpers.MsgHelper.VerificationMsg4();
                            else
                                promtMsg = EVREDOR.COM.Helpers.MsgHelper.VerificationMsg();

                        }

                    }


                    #endregion

                    // isVerificationOk becomes true only when the master-lock branch already ran
                    // the client action, or when the chosen message is empty.
                    if (!string.IsNullOrEmpty(promtMsg) && !isClientActionDone)
                    {
                        string myData = "TEXT\"" + promtMsg + "\"";

                        LispFuns.RunCmd("talvilinclientaction " + myData);
                        isClientActionDone = true;
                    }
                    else
                        isVerificationOk = true;

                    #region -+- Check Permession for Executors -+-

                    // This return is the only path besides an exception that skips the script load
                    // below.
                    if (isVerificationOk && !SecurityManager.IsAllowedToExecute("2"))
                    {
                        AppUtils.ShowDialog(EVREDOR.COM.Helpers.MsgHelper.SecurityMsg2());
                        return;
                    }

                    #endregion
                }

                #region -+- load plugin -+-

                // The folder comes from the "PatCAD" system variable, and GetFullPath turns the
                // joined path into an absolute one.
                string tftScripts = CADApp.GetSystemVariable("PatCAD") + "\\tftExecuters.scr";

                string teamScript = Path.GetFullPath(
                    tftScripts);
                string command = @"(load " + "\"" + teamScript + "\"" + ")" + "\n";

                // The Lisp (load "...") call and Team3FTDld are queued together on the active
                // document. They run after this command ends, without activating the document or
                // echoing the input.
                CADApp.DocumentManager.MdiActiveDocument.SendStringToExecute(command + "Team3FTDld", false, false, false);

                #endregion
            }
            catch (System.Exception ex)
            {
                // Unlike tcadclientreg, errors here are only reported and are not rethrown.
                MessageBox.Show(ex.Message, "Error..", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sets the host view child.
        /// </summary>
        /// <param name="winFormDialogHost">The win form dialog host.</param>
        private HostVM SetHostViewChild(WinFormDialogHost winFormDialogHost, bool isShowIgnore)
        {
            try
            {
                // A null host gets a new window centred on AutoCAD by CreateHostWindow.
                if (winFormDialogHost == null)
                    winFormDialogHost = CreateHostWindow();

                var column = new EVREDOR.COM.PL.Views.ColumnElementHost();
                HostVM hostVM = new HostVM();


                // Only when isShowIgnore is set does the view model receive the field set from
                // GlobalCommands; the caller in this class passes false.
                if (isShowIgnore)
                    hostVM.UIFieldListX = GlobalCommands.GetMsgFieldSet();

                // The DataContext is set before the view is placed in the host, so its bindings
                // resolve against the new HostVM.
                column.DataContext = hostVM;

                winFormDialogHost.SetCurrentView(column);
                return hostVM;
            }
            catch (System.Exception)
            {

                // Failures go to the caller, which reports them.
                throw;
            }
        }

        #region -+- Auto Position Logics & Challenges -+-

        //Event Handling Window Message like auto position
        //https://docs.microsoft.com/en-us/dotnet/api/system.windows.forms.control.handlecreated

        private WinFormDialogHost CreateHostWindow()
        {
            //getting cad window dimentions
            Autodesk.AutoCAD.Windows.Window cadWindow = CADApp.MainWindow;
            // The position and size are taken in device-independent units from the AutoCAD main
            // window.
            System.Windows.Point cadWinPoint = cadWindow.DeviceIndependentLocation;
            System.Windows.Size cadWinSize = cadWindow.DeviceIndependentSize;

            WinFormDialogHost UIForm = new WinFormDialogHost();

            //logics: height >=420 width>=515
            UIForm.Height = 420;
            UIForm.Width = 515;

            //logic: left,top = center of cad window - half of dialog size
            (int cadCenterX, int cadCenterY) = (Convert.ToInt32(cadWinPoint.X + cadWinSize.Width / 2),
                Convert.ToInt32(cadWinPoint.Y + cadWinSize.Height / 2));

            // Example: AutoCAD at (0,0) with size 1920x1080 has its centre at (960,540). Integer
            // halves of 257 and 210 give left 703 and top 330.
            int left = CalculateLocationLeft(cadCenterX,
                UIForm.Width / 2);
            int top = CalculateLocationTop(cadCenterY,
                UIForm.Height / 2);

            UIForm.Left = left;
            UIForm.Top = top;

            return UIForm;
        }

        /// <summary>
        /// The result is negative when the dialog is wider than the space left of AutoCAD's centre,
        /// for example a 400-wide AutoCAD window at x 0.
        /// </summary>
        private int CalculateLocationLeft(int autoCADcenterX, int appWindowCenterX)
        {
            return autoCADcenterX - appWindowCenterX;
        }
        private int CalculateLocationTop(int autoCADcenterY, int appWindowCenterY)
        {
            return autoCADcenterY - appWindowCenterY;
        }



        #endregion

        /// <summary>
        /// Wrapping AutoCAD's window handle in a NativeWindow lets Form.Show take AutoCAD as the
        /// owner, so the dialog stays above it while remaining modeless. ReleaseHandle then
        /// detaches the wrapper without affecting the AutoCAD window.
        /// </summary>
        public void ShowModelessDialog(System.Windows.Forms.Form hostDialogWindow)
        {

            IntPtr cadHwnd = Autodesk.AutoCAD.ApplicationServices.Application.MainWindow.Handle;
            System.Windows.Forms.NativeWindow win = new System.Windows.Forms.NativeWindow();
            win.AssignHandle(cadHwnd);
            hostDialogWindow.Show(win);
            win.ReleaseHandle();
            hostDialogWindow.BringToFront();
        }

    }
}
