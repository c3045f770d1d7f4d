/*
 * Prepares a software update or repair run from a controller plug-in, and reports failures and
 * results through the controller's message and logbook services. Two command numbers map to
 * handlers that each open a question dialog. The update handler first scans removable and CD
 * drives for a setup folder whose Version.ini supplies the version shown in the dialog, while
 * repair uses a fixed setup path. On "Yes", AutomaticSoftwareUpdate moves the common Startup
 * folder aside, recreates it with only desktop.ini, saves a shortcut that starts setup with
 * "-autosetup", logs the installed version and requests a reboot. MessageHelper needs its static
 * model set by OnConnection before any message is sent.
 */
using System;
using System.Collections;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;
using BelneVel.KRCModel.Messages;
using BelneVel.KRCModel.LogBook;
using BelneVel.KRCModel.Robot;
using BelneVel.KRCModel.Robot.PowerManagement;

using BelneVel.PlugIn;

using System.Timers;
using System.Runtime.InteropServices;
using System.IO;

using Microsoft.Win32;
using System.Text;
using PrimaryInterOp.HmiShellLinkUtil;

namespace BelneVel.SetupServices
{
    //Helper class which describes Messages of KrcPlugin 
    internal sealed class MessageHelper
    {

        /// <summary>
        /// Shared by every helper below and by all plug-in instances; it stays null until
        /// OnConnection assigns it, so calling any helper earlier dereferences null.
        /// </summary>
        static internal KRCModel.IKRCModel krcModel  = null;

        /// <summary>
        /// Each Create method passes the enum value as the message number and the enum member's
        /// name as the key string, so renaming a member changes the key that is sent.
        /// </summary>
        internal static MessageData CreateInfo(Messages id, params string[] parameter)
        {
            return krcModel.Messages.CreateMessage(MessageData.MessageTypes.INFORMATION, "SSV", (int)id, "BOF", id.ToString(), parameter);
        }

        internal static MessageData CreateState(Messages id, params string[] parameter)
        {
            return krcModel.Messages.CreateMessage(MessageData.MessageTypes.STATE, "SSV", (int)id, "BOF", id.ToString(), parameter);
        }

        internal static MessageData CreateQuitt(Messages id, params string[] parameter)
        {
            return krcModel.Messages.CreateMessage(MessageData.MessageTypes.QUITTING, "SSV", (int)id, "BOF", id.ToString(), parameter);
        }

        internal static DialogData CreateDialog(Messages id, params string[] answers)
        {
            return krcModel.Messages.CreateDialog("SSV", (int)id, "BOF", id.ToString(), answers);
        }

        /// <summary>
        /// Unlike the other overload, this builds an explicit question dialog with per-button
        /// keep-open flags and the current time.
        /// </summary>
        internal static DialogData CreateDialog(Messages id, string[] answers, params string[] parameter)
        {
            /*Additional button parameter is not required, default should be false for all buttons*/
            bool[] additionalButtonParameter = new bool[parameter.Length];
            bool[] keepOpenParameter = new bool[answers.Length];
            
            // Example: with answers {"Cancel","","","","","Yes","No"} the flags are true at
            // positions 0, 5 and 6, and false for the four blank slots.
            for (int i = 0; i < keepOpenParameter.Length; i++)
            {
                /*Expressions statements regarding the keeping of the message dialog after the
                  response is keyed*/
                if (answers[i].Trim().Length != 0)
                    keepOpenParameter[i] = true;
            }

            return krcModel.Messages.CreateDialog(MessageData.MessageTypes.QUESTION, "SSV", (int)id,
                            "BOF", id.ToString(), answers, keepOpenParameter, parameter,
                            additionalButtonParameter, DateTime.Now);
        }


        /// <summary>
        /// Every log entry is written with the error class and the extern type, whatever the id.
        /// </summary>
        internal static LogData CreateLog(LogMessages id, params string[] parameter)
        {
            return krcModel.LogBook.CreateLog(LogData.LogClasses.ERROR, LogData.LogTypes.EXTERN, "SSV",
                            (uint)id, "BOF", id.ToString(), parameter);
        }

        //added some methods for convenient use
        internal static DialogData ShowDialog(Messages id, params string[] answers)
        {
            // The cast to DialogData throws InvalidCastException if Add returns anything other
            // than a DialogData; callers use the result to subscribe to Answered.
            return (DialogData)krcModel.Messages.Add(CreateDialog(id, answers));
        }

        internal static DialogData ShowDialog(Messages id, string[] answers, params string[] parameter)
        {
            return (DialogData)krcModel.Messages.Add(CreateDialog(id, answers, parameter));
        }

        internal static void SendInfo(Messages id, params string[] parameter)
        {
            krcModel.Messages.Add(CreateInfo(id, parameter));
        }

        internal static MessageData SendState(Messages id, params string[] parameter)
        {
            // The returned message object lets the caller keep a handle to the state message.
            return krcModel.Messages.Add(CreateState(id, parameter));
        }

        internal static void WriteLog(LogMessages id, params string[] parameter)
        {
            krcModel.LogBook.Add(CreateLog(id, parameter));
        }
    }

    public sealed class LibWrap
    {
        /// <summary>
        /// Compared against GetDriveType results in GetDrive; only these two drive types are
        /// searched for setup media.
        /// </summary>
        public const long DRIVE_TYPE_REMOVABLE = 2;
        public const long DRIVE_TYPE_CDROM = 5;

        //-----------------------------------------------------
        // API-Function GetDriveType
        //-----------------------------------------------------
        // Returncodes:
        //                 0 - Cannot be determined
        //                 1 - Root directory does not exist
        //                 2 - Diskette drive
        //                 3 - Hard disk drive
        //                 4 - Remote disk
        //                 5 - CD-ROM disk
        //                 6 - Ram disk
        // 
        [DllImport("KERNEL32.DLL")]
        public static extern int GetDriveType(string strRoot);
    }



    [PlugInQuality(PlugInRole.External, LoadingType = PlugInLoadingType.OnDemand, CanUnLoad = true)]
    public class SetupServices : PlugInService
    {
        #region Definitions

        /// <summary>
        /// Target folder for the former Startup contents; MoveStartuptoLinksdir skips the move
        /// entirely when this folder already exists.
        /// </summary>
        private const string LINKSPATH = "c:\\krclinks";
		/// <summary>
		/// File name of the shortcut that CreateShortcut saves into the Startup folder.
		/// </summary>
		private const string LINKNAME = "shortcut to setup.exe.lnk";

		//dialogs
		private DialogData softwareUpdateDialog = null;
        /// <summary>
        /// Like softwareUpdateDialog, this is non-null while a dialog is open, which blocks a
        /// second dialog from the same command until the answer handler clears it in its finally
        /// block.
        /// </summary>
        private DialogData repairDialog = null;

        /// <summary>
        /// Assigned only in AutomaticSoftwareUpdate, so the reboot state message is sent once per
        /// plug-in instance even if preparation runs again.
        /// </summary>
        private MessageData updatePreparedReboot = null;

        /// <summary>
        /// Obtained in OnConnection and used to switch the power-on start type after a successful
        /// preparation.
        /// </summary>
        IRobot robot;

        /// <summary>
        /// Set by GetDrive to the matching drive root or to its KRC_RELEASE subfolder; the update
        /// answer handler then overwrites it with the full setup.exe path.
        /// </summary>
        string pathToInstallDrive;
        /// <summary>
        /// Filled as a side effect of ReadSetupFile and shown as the first dialog parameter.
        /// </summary>
        string versionNr;


        /// <summary>
        /// Command numbers handed to SetCommandMap in the constructor.
        /// </summary>
        public enum MP
		{
			AutoUpdate = 20,
			Repair = 170,
        }
        #endregion


        #region Construction

        public SetupServices()
		{
            SetCommandMap(new CommandItem[] {
                new CommandItem((Int16)MP.AutoUpdate, OnAutoUpdate),
                new CommandItem((Int16)MP.Repair, OnRepair),
            });
        }

        protected override void OnConnection()
        {
            // The base call runs first so that krcModel is available before it is copied into
            // MessageHelper and queried for the robot service.
            base.OnConnection();
            //Set the kernel interface to MessageHelper for use of his services wherever it is 
            //needed
            MessageHelper.krcModel = krcModel;

            robot = (IRobot)krcModel.GetService(typeof(IRobot));
        }
        #endregion


        #region Command implementations

        private void OnAutoUpdate( object[] args)
		{
            // Returns early while an earlier update dialog is still unanswered.
            if (softwareUpdateDialog != null) return;
            
            // GetDrive returns an empty string when no drive passes its checks, which leads to the
            // "not possible" info instead of a dialog; IO and security exceptions from the scan
            // are not caught here.
            pathToInstallDrive = GetDrive();
            if(pathToInstallDrive.Length > 0)
            {
                // Blank entries leave button slots unused; "Yes" sits at index 5, which the answer
                // handler compares against.
                string[] answers = { "Cancel", "", "", "", "", "Yes", "No" };
                // versionNr holds the value from the Version.ini of the directory GetDrive
                // accepted, because ReadSetupFile resets it on every check and the search stops at
                // the first match.
                softwareUpdateDialog = MessageHelper.ShowDialog(Messages.SoftwareUpdateReally, answers, versionNr, pathToInstallDrive);
                softwareUpdateDialog.Answered += new MessageEventHandler(OnAnswerSoftwareUpdateDialog);
            }
            else
            {
                MessageHelper.SendInfo(Messages.AutoUpdateNotPossible);
            }
		}


        //Delegate for software update
		protected void OnAnswerSoftwareUpdateDialog( object sender, MessageEventArgs ea )
		{

            try
            {
				// Any other answer, such as Cancel or No, just closes the dialog; the finally
				// block still clears the field.
				if(softwareUpdateDialog.Answer == 5)
				{
                    // Example: "E:\KRC_RELEASE" becomes "E:\KRC_RELEASE\setup.exe"; the field is
                    // overwritten, so the directory alone is no longer stored.
                    pathToInstallDrive = Path.Combine(pathToInstallDrive, "setup.exe");
                    AutomaticSoftwareUpdate(pathToInstallDrive);
				}
            }
            catch (Exception ex)
            {
                // An exception from any preparation step surfaces as an info message carrying the
                // exception text.
                MessageHelper.SendInfo(Messages.UpdateFailed, ex.Message);
            }
            finally
            {
                softwareUpdateDialog = null;
            }
        }

        /// <summary>
        /// Requires Setup.exe plus either Setup.ins or Setup.inx; only then is Version.ini read,
        /// and that result decides the outcome and sets versionNr.
        /// </summary>
        private bool AutoUpdatePossible(string path)
        {
            string filePathIns = Path.Combine(path, "Setup.ins");
            string filePathInx = Path.Combine(path, "Setup.inx");
            string filePathExe = Path.Combine(path, "Setup.exe");

            bool existsIns = System.IO.File.Exists(filePathIns);
            bool existsInx = System.IO.File.Exists(filePathInx);
            bool existsExe = System.IO.File.Exists(filePathExe);

            if ((existsIns && existsExe) || (existsInx && existsExe))
            {
                return ReadSetupFile(path);
            }
            else
            {
                return false;
            }
        }

        private void OnRepair ( object[] args)
		{
            // Same guard as OnAutoUpdate; repair does not scan drives and shows no version in its
            // dialog.
            if (repairDialog != null) return;
            
            string[] answers = { "Cancel", "", "", "", "", "Yes", "No" };
            repairDialog = MessageHelper.ShowDialog(Messages.SoftwareRepairReally, answers);
            repairDialog.Answered += new MessageEventHandler(OnAnswerRepairDialog);
        } 


        //Delegate for software repair
		protected void OnAnswerRepairDialog( object sender, MessageEventArgs ea )
		{
            try
            {
				if(repairDialog.Answer == 5)
				{
                    // Fixed setup location; when it is missing, a NoFileFound info names it and
                    // nothing on disk is changed.
                    string setupExePath = @"D:\KRC1_CD\Setup.exe";
                    if (File.Exists(setupExePath))
                    {
                        AutomaticSoftwareUpdate(setupExePath);
                    }
                    else
					{
                        MessageHelper.SendInfo(Messages.NoFileFound, setupExePath);
					}           
				}
            }
            catch (Exception ex)
            {
                MessageHelper.SendInfo(Messages.UpdateFailed, ex.Message);
            }
            finally
            {
                repairDialog = null;
            }
        }
		#endregion
        
        #region Private methods

        ////////////////////////////////////////////////////////////////////////
        //
		// function to start the software prozess
		//
        protected void AutomaticSoftwareUpdate(string strSetupExePath)
        {
            //check if software can be started
            if (strSetupExePath == string.Empty) return;

            //Check the path to common windows start menu

            string strCommonStartupPath = GetCommonStartupPath();
            // GetCommonStartupPath has already reported its failure, so an empty path just aborts
            // here.
            if (strCommonStartupPath == string.Empty) return;

            // The trailing separator is removed so Directory.Move gets a plain folder path and
            // later "\\desktop.ini" joins with a single separator, e.g. "...\Startup\" becomes
            // "...\Startup".
            if (strCommonStartupPath.EndsWith("\\"))
            {
                strCommonStartupPath = strCommonStartupPath.Remove(strCommonStartupPath.Length - 1, 1);
            }

            //Move the content of c:\\ProgramData\\Microsoft\\Windows\\"Start Menu"\Programs\Startup
            //to c:\krclinks
            if (!MoveStartuptoLinksdir(strCommonStartupPath, LINKSPATH))
                return;


            //create shortcut in common start menu
            if (!CreateShortcut(strSetupExePath, strCommonStartupPath))
                return;


            //write into log that we are finished --> LOG
            MessageHelper.WriteLog(LogMessages.SetupPrepared, GetVersionInfoFromReg());

            //wait for reboot command
            if (this.updatePreparedReboot == null)
            {
                //send message update ready, restart robot please
                this.updatePreparedReboot = MessageHelper.SendState(Messages.UpdatePreparedPleaseReboot);
            }
			// Reached only if the folder move and the shortcut both succeeded; each earlier
			// failure returns after its own info message.
			robot.PowerManagement.StartType = PowerStartTypes.WINDOWS;
        }
        #endregion


        #region Helper methods

        /// <summary>
        /// Builds "KRCVersion Version Patch" from the registry, separated by spaces. Any failure is
        /// swallowed and whatever was appended so far is returned: a missing Patch value yields the
        /// first two values plus a trailing space, and a missing key yields "".
        /// </summary>
        protected string GetVersionInfoFromReg()
        {
            StringBuilder strBuild= new StringBuilder();
            try
            {
                using RegistryKey regKeyVersion = Registry.LocalMachine.OpenSubKey("SOFTWARE\\LANDALIA Roboter GmbH\\Version");
                strBuild.Append(regKeyVersion.GetValue("KRCVersion").ToString());
                strBuild.Append(" ");
                strBuild.Append(regKeyVersion.GetValue("Version").ToString());
                strBuild.Append(" ");
                strBuild.Append(regKeyVersion.GetValue("Patch").ToString());
            }
            catch (Exception)
            {   //do nothing continue....
            }
           
            return strBuild.ToString();
        }

        /// <summary>
        /// Points a shell link at the setup path with the "-autosetup" argument and saves it in the
        /// Startup folder; any exception sends an info naming the link and returns false.
        /// </summary>
        protected bool CreateShortcut(string setupExePath, string startupPath)
        {
            IShortcut link = null;

            try
            {
                link = new CShortcutClass();
                if (link == null)
                {
                    MessageHelper.SendInfo(Messages.FailedToCreateShortcut, LINKNAME);
                    return false;
                }

                link.Path = setupExePath;
                link.Arguments = "-autosetup";

                // Accepts the Startup path with or without a trailing separator;
                // AutomaticSoftwareUpdate strips it beforehand, so from there the else branch is
                // taken.
                if (startupPath.EndsWith("\\"))
                {
                    link.Save(startupPath + LINKNAME);
                }
                else
                {
                    link.Save(startupPath + "\\" + LINKNAME);
                }
				link = null;
            }
            catch (Exception)
            {
                MessageHelper.SendInfo(Messages.FailedToCreateShortcut, LINKNAME);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Moves the whole Startup folder to the links folder, then recreates an empty Startup
        /// folder and brings desktop.ini back into it, so afterwards the folder holds only
        /// desktop.ini until the shortcut is added.
        /// </summary>
        protected bool MoveStartuptoLinksdir(string startupDirName, string linkDirName)
        {
            DirectoryInfo dir = new DirectoryInfo(linkDirName);
            //links saved by an earlier preparation stay, only the shortcut is made anew
            if (dir.Exists)
                return true;
            dir = null;

            try 
                {
					// Directory.Move needs the target not to exist, which the check above ensures;
					// it also fails across volumes, and any failure is reported as
					// FailedToMoveDir.
					Directory.Move(startupDirName, linkDirName);
                    
                }
                catch (Exception)
                {
                   MessageHelper.SendInfo(Messages.FailedToMoveDir, startupDirName);
                   return false;
                }

            try
                {
					// create new shortcutdir and move desktop.ini inside
					Directory.CreateDirectory(startupDirName);
					// Throws if the old folder had no desktop.ini; the folder move has then
					// already happened and is not undone, and false is returned.
					File.Move(linkDirName + "\\desktop.ini", startupDirName + "\\desktop.ini");
             }
            catch (Exception)
            {
                MessageHelper.SendInfo(Messages.FailedToMoveDir, startupDirName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the all-users Startup folder from the Explorer shell folders key; a missing key or
        /// value throws inside the try and yields an info plus an empty string, which callers treat
        /// as failure.
        /// </summary>
        protected string GetCommonStartupPath()
        {
            string strCommonPath = string.Empty;

            try
            {
                using RegistryKey regKeyWindows = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders");
                strCommonPath = regKeyWindows.GetValue("Common Startup").ToString();
            }
            catch (Exception)
            {
                MessageHelper.SendInfo(Messages.FailedToGetStartupPath, strCommonPath);
            }
            return strCommonPath;
        }

        /// <summary>
        /// Returns the setup.exe path under the given folder, or sends NoFileFound and returns "".
        /// </summary>
        protected string GetFullPath(string strCD)
        {
            string strFullPath = System.IO.Path.Combine(strCD, "setup.exe");
            if(File.Exists(strFullPath))
            {
                return strFullPath;
            }
            MessageHelper.SendInfo(Messages.NoFileFound, strFullPath);
            return string.Empty;
        }

        /// <summary>
        /// Scans drives in GetLogicalDrives order and returns the first root, or root\KRC_RELEASE,
        /// that AutoUpdatePossible accepts; otherwise it returns "".
        /// </summary>
        protected string GetDrive()
        {
            string strRetVal = string.Empty;
			char cDriveLetter;
			string strDirOfCDRom = "";
			try
			{
		         string[] drives = System.IO.Directory.GetLogicalDrives();

                foreach(string drive in drives)
				{
		        
					// Receives roots such as "E:\", the form that GetLogicalDrives returns.
					int driveType = LibWrap.GetDriveType(drive);
                    if(driveType == LibWrap.DRIVE_TYPE_CDROM ||
					    driveType == LibWrap.DRIVE_TYPE_REMOVABLE)
					{
						//check if cd rom is D:\ no special case!!!
				        cDriveLetter = Convert.ToChar(drive.Substring(0, 1));
						// Only letters after D pass, so for example "E:\" and "F:\" are examined
						// while "C:\" and "D:\" are skipped even if they are removable.
						if (cDriveLetter > 'D')
						{
							//check if setup.exe and file exists
							if (AutoUpdatePossible(drive))
								{
								strRetVal = drive;
								break;
								}
							else
							//Check the second path for updatefiles
								{
								// Example: "E:\" gives "E:\KRC_RELEASE".
								strDirOfCDRom = System.IO.Path.Combine(drive, "KRC_RELEASE");
								if (AutoUpdatePossible(strDirOfCDRom))
									{
									strRetVal = strDirOfCDRom;
									break;
									}
								}
						}
					}
				}
			}
			catch (System.IO.IOException)
			{
				// IO and security errors are rethrown unchanged to the caller.
				throw;
			}
			catch (System.Security.SecurityException)
			{
				throw;
			}
		
			return strRetVal;
        }

        //Read the key "Version" from the section "Version" of the file "Version.ini"
        //in the given directory
        public bool ReadSetupFile(string directory)
        {
            string iniFilePath = Path.Combine(directory, "Version.ini");

            versionNr = String.Empty;
            // versionNr is cleared first so a failed check never leaves behind the value from an
            // earlier directory.
            if (File.Exists(iniFilePath))
            {
                ReadIniFile iniFile = new ReadIniFile(iniFilePath);
                if (iniFile.Exists)
                {
                    // The Name key only gates success; the returned version comes from the Version
                    // key and may be empty.
                    if (iniFile["Version", "Name"].Length > 0)
                    {
                        versionNr = iniFile["Version", "Version"];
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }


    /// <summary>
    /// Read-only wrapper over IniFile that exposes file existence and a section/key indexer.
    /// </summary>
    internal class ReadIniFile
    {
        private IniFile iniFileIntern;

        internal ReadIniFile(string path)
        {
            iniFileIntern = new IniFile(path);
        }

        internal bool Exists
        {
            get
            {
                return iniFileIntern.Exists;
            }
        }

        internal string this[string sectionName, string keyName]
        {
            get
            {
                // A missing key gives "" through the default; a missing file throws from
                // IniFile.CheckFile.
                return iniFileIntern.ReadString(sectionName, keyName);
            }
        }
    }

    internal class IniFile
    {
        private string fileName;

        /// <summary>
        /// Size in bytes of the buffers handed to the Win32 profile calls.
        /// </summary>
        private const int MaxEntry = 32768;

        [DllImport("KERNEL32.DLL", CharSet = CharSet.Ansi)]
        private static extern int WritePrivateProfileString
            (string lpApplicationName, string lpKeyName, string lpString, string lpFileName);

        [DllImport("KERNEL32.DLL", CharSet = CharSet.Ansi)]
        private static extern int GetPrivateProfileString
            (string lpApplicationName, string lpKeyName, string lpDefault,
            byte[] lpszReturnBuffer, int nSize, string lpFileName);

        [DllImport("KERNEL32.DLL", CharSet = CharSet.Ansi)]
        private static extern int GetPrivateProfileSectionNames
            (byte[] lpszReturnBuffer, int nSize, string lpFileName);

        public IniFile(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException(fileName);
            }
            if (fileName.Trim().Length == 0)
            {
                throw new ArgumentException(fileName);
            }
            this.fileName = fileName;
        }

        public string Filename
        {
            get { return this.fileName; }
        }

        public bool Exists
        {
            get
            {
                FileInfo fi = new FileInfo(this.Filename);
                return fi.Exists;
            }
        }

        /// <summary>
        /// Reads in two passes: first into a 32768-byte buffer to learn the length, then into a
        /// buffer of that length plus one for the terminator, decoding only the reported character
        /// count as ASCII.
        /// </summary>
        public string ReadString(string section, string key, string defVal)
        {
            CheckFile();

            byte[] b = new byte[MaxEntry];
            int retlen = GetPrivateProfileString(section, key, defVal,
                b, MaxEntry, this.Filename);
            // A zero length, meaning an empty value with an empty default, returns the default
            // directly.
            if (retlen <= 0)
            {
                return defVal;
            }
            b = new byte[retlen + 1];
            retlen = GetPrivateProfileString(section, key, defVal, b,
                b.Length, this.Filename);
            return System.Text.Encoding.ASCII.GetString(b, 0, retlen);
        }

        public string ReadString(string section, string key)
        {
            return this.ReadString(section, key, "");
        }

        /// <summary>
        /// Unlike the readers, this does not call CheckFile; a zero return from the Win32 call maps
        /// to false.
        /// </summary>
        public bool Write(string section, string key, string value)
        {
            int retval = WritePrivateProfileString(section, key, value, this.Filename);
            if (retval == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The buffer holds names separated by NUL characters; trimming NULs and splitting gives
        /// the list, e.g. "A\0B\0\0..." becomes ["A","B"]. A file without sections yields one empty
        /// string, an exception inside the try gives an empty list, and a missing file throws from
        /// CheckFile before the try.
        /// </summary>
        public ArrayList GetSectionNames()
        {
            this.CheckFile();
            byte[] b;
            string[] sn;
            ArrayList al;
            try
            {
                b = new byte[MaxEntry];
                GetPrivateProfileSectionNames(b, MaxEntry, this.Filename);
                // convert bytes to a String
                string allSectionNames = System.Text.Encoding.ASCII.GetString(b);
                sn = allSectionNames.Trim('\0').Split('\0');
                al = new ArrayList(sn);
            }
            catch
            {
                return new ArrayList();
            }
            return al;
        }

        public ArrayList GetKeys(string section)
        {
            this.CheckFile();
            byte[] b;
            string[] ka;
            ArrayList al;
            try
            {
                b = new byte[MaxEntry];
                // A null key name asks for all key names of the section, returned in the same
                // NUL-separated layout as the section names.
                GetPrivateProfileString(section, null, "", b, MaxEntry,
                    this.Filename);
                // convert bytes to a String
                string keystr = Encoding.ASCII.GetString(b);
                ka = keystr.Trim('\0').Split('\0');
                al = new ArrayList(ka);
            }
            catch
            {
                return new ArrayList();
            }
            return al;
        }

        /// <summary>
        /// Called by the readers so that a missing file throws FieldAccessException naming the path
        /// instead of quietly returning defaults.
        /// </summary>
        private void CheckFile()
        {
            if (!this.Exists)
            {
                throw new System.FieldAccessException("INI file not exist! " +
                    this.Filename);
            }
        }
    }

    /// <summary>
    /// The value is cast to uint as the log number in CreateLog, and the member's name becomes its
    /// key string.
    /// </summary>
    public enum LogMessages
    {
        SetupPrepared = 2,
    }

    /// <summary>
    /// The values serve as message numbers in MessageHelper, and the member names are passed as key
    /// strings.
    /// </summary>
    public enum Messages
    {
        SoftwareUpdateReally = 10,
        UpdatePreparedPleaseReboot = 20,
        NoFileFound = 30,
        FailedToCreateShortcut = 40,
        FailedToMoveDir = 50,
        FailedToGetStartupPath = 60,
        UpdateFailed = 70,
        SoftwareRepairReally = 80,
        AutoUpdateNotPossible = 90,
    }

  }
