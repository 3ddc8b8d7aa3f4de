/*
 * Checks the EVREDOR plugin as loaded into the host: the start command it queues, two LISP
 * functions, the about text and the ini reader behind it. The about test rewrites the shipped
 * version ini and restores it in a finally block, so later tests read the original again. Output,
 * from HostTest, collects all the host's text, so start commands are counted by matching it.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using EVREDOR.CADClient;
using EVREDOR.COM;
using EVREDOR.COM.Pub;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Tests
{
    public class EvredorTests : HostTest
    {
        [Fact]
        public void LoadingThePluginQueuesTheTeamStart()
        {
            // The queued command text ends the output, trailing space included.
            Assert.EndsWith("Team3FTStart ", Output);

            // Loaded with no drawing open, it queues the start to the first drawing opened.
            Application.DocumentManager.MdiActiveDocument.CloseAndDiscard();
            new PluginHost().Load(typeof(CadPlugin).Assembly);
            // Still one match after reloading with no drawing open, so nothing ran yet.
            Assert.Single(Regex.Matches(Output, "Team3FTStart "));
            Sample.Open();
            // Opening a drawing runs the queued start, giving the second match.
            Assert.Equal(2, Regex.Matches(Output, "Team3FTStart ").Count);
        }

        [Fact]
        public void LispFunctionsReturnTheirArguments()
        {
            Assert.Equal("(1 2)", Run("(talvilinexists 1 2)").Trim());
            // The argument list comes back as written, quotes and all.
            Assert.Equal("(TEXT\"done\")", Run("(talvilinclientaction TEXT\"done\")").Trim());
        }

        [Fact]
        public void AboutTextCarriesTheVersionsOfTheVersionIni()
        {
            string path = AppUtils.GetVersionFilePath();
            string shipped = File.ReadAllText(path);
            try
            {
                File.WriteAllText(path, "[App]\nVersion=2.1\n[Version]\nVersionClient=2.2\nVersionCom=2.3\n[Database]\nName=TestDb\n");
                string about = MsgHelper.GetMsgDetails();
                // Version lines end with a space before the line break; the Database line does
                // not.
                Assert.Contains("Cad Plugin : 2.1 \n", about);
                Assert.Contains("Cad Client : 2.2 \n", about);
                Assert.Contains("COM Plugin : 2.3 \n", about);
                // The remote ID is read live, so the expected text is built from the same call.
                Assert.Contains("TeamViewer ID : " + ApplicationAccess.GetInstance().GetRemoteId() + "\n", about);
                Assert.Contains("Database : TestDb\n", about);
                Assert.Equal("TestDb", GlobalCommands.GetMsgFieldSet().Single(f => f.Name == "Database").Value);
            }
            finally
            {
                File.WriteAllText(path, shipped);
            }
        }

        [Fact]
        public void IniReadsEmptyForAMissingFileSectionOrKey()
        {
            string path = AppUtils.GetVersionFilePath();
            iHistory.ReadIniFile(path, "NoSuchSection");
            Assert.Equal("", iHistory.IniReadValue("NoSuchSection", "Version"));
            iHistory.ReadIniFile(path, "App");
            Assert.Equal("", iHistory.IniReadValue("App", "NoSuchKey"));
            // The shipped ini does have App/Version, so the empty results above come from the
            // missing section or key.
            Assert.NotEqual("", iHistory.IniReadValue("App", "Version"));
            iHistory.ReadIniFile(path + ".missing", "App");
            // The value read from the real file just before is not kept once a missing file is
            // read.
            Assert.Equal("", iHistory.IniReadValue("App", "Version"));
        }
    }
}
