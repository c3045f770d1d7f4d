/*
 * Runs SetupServices commands 20 and 170 against HmiModel and checks what they leave behind. Each
 * test lays out install-set files on D:\ or E:\, runs a command, presses dialog answers through
 * DialogData.Press, and then checks the shown messages, the log book, the files in C:\krclinks and
 * the startup folder, the shortcut text and the power start type. xUnit builds a new instance for
 * every test, so the constructor's reset and fresh model come before each one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Messages;
using BelneVel.KRCModel.Robot;
using BelneVel.KRCModel.Robot.PowerManagement;
using Microsoft.Win32;
using Xunit;

namespace BelneVel.SetupServices.Tests
{
    //Runs the plug-in's commands in the stand-in HMI model, on the drives of the project's Wine prefix.
    //One class: the tests share the drives and the registry, so they run one after another.
    public class SetupServicesTests
    {
        private const string Startup = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\StartUp";
        /// <summary>
        /// The ShellLinkUtil stub writes this shortcut as plain text, which is why the tests can
        /// check its target and arguments with File.ReadAllLines.
        /// </summary>
        private const string Shortcut = Startup + @"\shortcut to setup.exe.lnk";
        /// <summary>
        /// Gives the install set its version; "8.7" comes back as the first dialog parameter. The
        /// third case of the theory drops the Name line, and the set is then rejected.
        /// </summary>
        private const string VersionIni = "[Version]\r\nName=KRC\r\nVersion=8.7\r\n";

        private readonly HmiModel model = new HmiModel();
        private readonly SetupServices plugIn = new SetupServices();

        /// <summary>
        /// Empties D:\ and E:\ and removes C:\krclinks, then rebuilds the startup folder with
        /// desktop.ini and old.lnk. After a prepared update, AssertPrepared expects old.lnk in
        /// C:\krclinks and desktop.ini still in the startup folder.
        /// </summary>
        public SetupServicesTests()
        {
            foreach (string drive in new string[] { @"D:\", @"E:\" })
            {
                foreach (string file in Directory.GetFiles(drive))
                    File.Delete(file);
                foreach (string dir in Directory.GetDirectories(drive))
                    Directory.Delete(dir, true);
            }
            foreach (string dir in new string[] { @"C:\krclinks", Startup })
            {
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
            Directory.CreateDirectory(Startup);
            File.WriteAllText(Startup + @"\desktop.ini", "");
            File.WriteAllText(Startup + @"\old.lnk", "old");

            // These three values reappear in the log entry as the single parameter "KRC4 8.7 2".
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\LANDALIA Roboter GmbH\Version"))
            {
                key.SetValue("KRCVersion", "KRC4");
                key.SetValue("Version", "8.7");
                key.SetValue("Patch", "2");
            }
            plugIn.Connect(model);
        }

        /// <summary>
        /// With versionIni null no Version.ini is written, so a set can be built without one.
        /// CreateDirectory does nothing when the directory already exists, for example the root
        /// E:\.
        /// </summary>
        private static void WriteFiles(string dir, string versionIni, params string[] names)
        {
            Directory.CreateDirectory(dir);
            foreach (string name in names)
                File.WriteAllText(Path.Combine(dir, name), "");
            if (versionIni != null)
                File.WriteAllText(Path.Combine(dir, "Version.ini"), versionIni);
        }

        /// <summary>
        /// Parameters are joined with "|". An empty parameter array still leaves the space after
        /// the key, as in "INFORMATION AutoUpdateNotPossible ".
        /// </summary>
        private List<string> Shown()
        {
            List<string> shown = new List<string>();
            foreach (MessageData message in model.Messages.Shown)
                shown.Add(message.Type + " " + message.Key + " " + String.Join("|", message.Parameters));
            return shown;
        }

        /// <summary>
        /// Takes the last shown message. The cast throws when that message is not a dialog, and the
        /// index throws when nothing is shown.
        /// </summary>
        private DialogData Dialog()
        {
            return (DialogData)model.Messages.Shown[model.Messages.Shown.Count - 1];
        }

        private PowerStartTypes StartType()
        {
            return ((IRobot)model.GetService(typeof(IRobot))).PowerManagement.StartType;
        }

        /// <summary>
        /// Reads only the first log entry, so when a test prepares twice the later entry is counted
        /// there, not checked here.
        /// </summary>
        private void AssertPrepared(string setupExe)
        {
            Assert.Equal(new string[] { "old.lnk" }, Array.ConvertAll(Directory.GetFiles(@"C:\krclinks"), Path.GetFileName));
            Assert.Equal(new string[] { "desktop.ini", "shortcut to setup.exe.lnk" },
                Array.ConvertAll(Directory.GetFiles(Startup), Path.GetFileName));
            Assert.Equal(new string[] { setupExe, "-autosetup" }, File.ReadAllLines(Shortcut));
            Assert.Equal("SetupPrepared", model.LogBook.Entries[0].Key);
            Assert.Equal(new string[] { "KRC4 8.7 2" }, model.LogBook.Entries[0].Parameters);
            Assert.Contains("STATE UpdatePreparedPleaseReboot ", Shown());
            Assert.Equal(PowerStartTypes.WINDOWS, StartType());
        }

        [Fact]
        public void AutoUpdateFromRemovableDrivePreparesUpdate()
        {
            WriteFiles(@"E:\", VersionIni, "Setup.exe", "Setup.ins");

            plugIn.RunCommand(20);
            Assert.Equal(new string[] { "QUESTION SoftwareUpdateReally 8.7|E:\\" }, Shown());
            // Answer 5 prepares the update. DialogAskedOnceAndOnlyYesPrepares shows that answer 6
            // leaves the files, log and power start type unchanged.
            Dialog().Press(5);

            // The shortcut target here is the folder plus "setup.exe" in lower case, while the
            // repair path keeps "Setup.exe".
            AssertPrepared(@"E:\setup.exe");
            Assert.Single(model.LogBook.Entries);
        }

        [Fact]
        public void AutoUpdateFindsInstallSetInKrcRelease()
        {
            // The set is found in the KRC_RELEASE subfolder and with Setup.inx instead of
            // Setup.ins.
            WriteFiles(@"E:\KRC_RELEASE", VersionIni, "Setup.exe", "Setup.inx");

            plugIn.RunCommand(20);

            Assert.Equal(new string[] { "QUESTION SoftwareUpdateReally 8.7|E:\\KRC_RELEASE" }, Shown());
        }

        /// <summary>
        /// The first case leaves E:\ empty, the second has no .ins or .inx file, and the third has
        /// a Version.ini without its Name line.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData(VersionIni, "Setup.exe")]
        [InlineData("[Version]\r\nVersion=8.7\r\n", "Setup.exe", "Setup.ins")]
        public void AutoUpdateWithoutUsableInstallSetIsNotPossible(string versionIni, params string[] files)
        {
            WriteFiles(@"E:\", versionIni, files);

            plugIn.RunCommand(20);

            Assert.Equal(new string[] { "INFORMATION AutoUpdateNotPossible " }, Shown());
        }

        [Fact]
        public void DialogAskedOnceAndOnlyYesPrepares()
        {
            WriteFiles(@"E:\", VersionIni, "Setup.exe", "Setup.ins");

            plugIn.RunCommand(20);
            // A second run while the dialog is still unanswered adds no message, as the
            // Assert.Single below checks.
            plugIn.RunCommand(20);
            Assert.Single(Shown());
            Dialog().Press(6);

            Assert.Single(Shown());
            Assert.False(Directory.Exists(@"C:\krclinks"));
            Assert.True(File.Exists(Startup + @"\old.lnk"));
            Assert.Empty(model.LogBook.Entries);
            Assert.Equal(PowerStartTypes.COLD, StartType());

            // Once the dialog has been answered, the same command asks again.
            plugIn.RunCommand(20);
            Assert.Equal(2, Shown().Count);
            Assert.IsType<DialogData>(Dialog());
        }

        [Fact]
        public void RepairNeedsSetupOnCdAndShowsRebootOnce()
        {
            // The repair dialog carries no parameters, unlike the update dialog.
            plugIn.RunCommand(170);
            Assert.Equal(new string[] { "QUESTION SoftwareRepairReally " }, Shown());
            Dialog().Press(5);
            // D:\ is empty after the constructor, so the missing file is reported with the path
            // where it was looked for.
            Assert.Equal("INFORMATION NoFileFound D:\\KRC1_CD\\Setup.exe", Shown()[1]);
            Assert.Empty(model.LogBook.Entries);

            // Repair needs only Setup.exe in D:\KRC1_CD, with no Version.ini.
            WriteFiles(@"D:\KRC1_CD", null, "Setup.exe");
            plugIn.RunCommand(170);
            Dialog().Press(5);
            AssertPrepared(@"D:\KRC1_CD\Setup.exe");

            // Preparing a second time writes a second log entry, but the reboot message stays
            // single.
            plugIn.RunCommand(170);
            Dialog().Press(5);
            AssertPrepared(@"D:\KRC1_CD\Setup.exe");
            Assert.Equal(2, model.LogBook.Entries.Count);
            Assert.Single(Shown().FindAll(s => s.StartsWith("STATE UpdatePreparedPleaseReboot")));
        }

        [Fact]
        public void StartupWithoutDesktopIniFailsToMove()
        {
            // Without desktop.ini the move of the startup folder fails. The failure is reported
            // with the folder's path, and no shortcut, log entry or power change follows.
            File.Delete(Startup + @"\desktop.ini");
            WriteFiles(@"E:\", VersionIni, "Setup.exe", "Setup.ins");

            plugIn.RunCommand(20);
            Dialog().Press(5);

            Assert.Equal("INFORMATION FailedToMoveDir " + Startup, Shown()[1]);
            Assert.Equal(2, Shown().Count);
            Assert.False(File.Exists(Shortcut));
            Assert.Empty(model.LogBook.Entries);
            Assert.Equal(PowerStartTypes.COLD, StartType());
            //Leave the prefix's startup folder usable for make run
            File.WriteAllText(Startup + @"\desktop.ini", "");
        }
    }
}
