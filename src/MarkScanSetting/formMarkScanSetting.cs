/*
 * Runs a setup window for one MarkScan edition, and the executable's own file name picks the
 * edition (2 through 6). The edition fixes the install folder, the program and shortcut names, and
 * whether a USB driver installer runs. On load it reads the installed build from the main exe's
 * file version, asks a web endpoint for the latest build, and enables the install, update or
 * uninstall choices that fit, which /update and /uninstall arguments narrow further. The Exec
 * button then downloads and extracts the build archive, creates shortcuts and an uninstall
 * registry entry, or hands removal to a batch script that runs after this process exits. A scratch
 * folder under the user temp path is shared by these steps and deleted when the form closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;


namespace MarkScanSetting
{
    public partial class formMarkScanSetting : Form
    {
        /// <summary>
        /// Edition string such as "2.1", shown in the title label, sent as the version query
        /// parameter, and turned into the archive name prefix (dots become underscores). Load
        /// overwrites it and the other name fields below; these initial values match the edition 2
        /// branch.
        /// </summary>
        private string version = "2.1";
        /// <summary>
        /// Server root for the build query and the archive downloads, taken from the
        /// MARKSCAN_BASEURL environment variable when set, otherwise a built-in address; it must
        /// end with a slash because paths are appended directly.
        /// </summary>
        private string BaseUrl = Environment.GetEnvironmentVariable("MARKSCAN_BASEURL") ?? "https://setup.example/";
        /// <summary>
        /// Build number of the installed main exe; it stays 0 when that exe is absent, and Load
        /// treats 0 as nothing installed.
        /// </summary>
        private int CurrentBuild;
        /// <summary>
        /// Latest build reported by the server; it also selects which archive Exec downloads.
        /// </summary>
        private int DatabaseBuild;

        /// <summary>
        /// Target folder, c:\MarkScan\ plus an edition subfolder, ending with a backslash so file
        /// names can be appended.
        /// </summary>
        private string InstallPath;
        /// <summary>
        /// Per-user scratch folder holding the downloaded zip and the freshly made shortcuts;
        /// FormClosing deletes it.
        /// </summary>
        private string TempPath;
        private string InstallMarkScanName = "MarkScan2";
        private string InstallMarkBuilderName = "MarkBuilder2";
        private string MarkScanExeName = "MarkScan2.exe";
        private string MarkBuilderExeName = "MarkBuilder2.exe";
        private string SettingName = "MarkScanSetting2";
        /// <summary>
        /// 1 makes a completed install run the driver installer shipped inside the archive;
        /// editions 3 to 6 set it, edition 2 does not.
        /// </summary>
        private int InstallSekonicUsbDriver = 0;

        /// <summary>
        /// "" for an interactive start, "Update" or "UnInstall" when launched with the matching
        /// switch; Load and the update branch of Exec check it.
        /// </summary>
        private string job = "";

        public formMarkScanSetting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fetches the whole response body of a GET request as UTF-8 text; network or HTTP errors
        /// are not caught here and reach the try block in Load.
        /// </summary>
        private string GetHtmlSource(string url)
        {
            var request = WebRequest.Create(url);
            string html = "";
            using (var response = request.GetResponse())
            using (var stream = response.GetResponseStream())
            using (var sr = new System.IO.StreamReader(stream, Encoding.UTF8))
            {
                html = sr.ReadToEnd();
            }
            return html;
        }

        /// <summary>
        /// Extracts the text after "key=" up to the next CRLF, trimmed, from a plain-text reply.
        /// For "build=37\r\n" and key "build" it returns "37". It returns "" when the key is
        /// missing or no CRLF follows it, and the caller's int.TryParse then fails.
        /// </summary>
        private string getValue(string html, string key)
        {
            string retstr = "";
            int pos1 = html.IndexOf(key + "=");
            if (pos1 > -1)
            {
                pos1 += (key + "=").Length;
                int pos2 = html.IndexOf("\r\n", pos1);
                if (pos2 > -1)
                {
                    retstr = html.Substring(pos1, pos2 - pos1).Trim();
                }
            }
            return retstr;
        }

        /// <summary>
        /// Everything is decided here before the form is shown: the edition from the exe name, the
        /// installed and latest builds, and the enabled radio buttons. Each early exit calls
        /// Application.Exit and then returns, because Exit does not stop the rest of this method.
        /// </summary>
        private void formMarkScanSetting_Load(object sender, EventArgs e)
        {
            // コマンドライン引数の確認
            string[] args = Environment.GetCommandLineArgs();
            // args[0] is the program path, so a switch is only looked for from index 1 onward.
            if (1 < args.Length)
            {
                // Normalises "/Update", "UPDATE" or "update" to "update"; any other argument
                // leaves job empty and the form runs interactively.
                string com = args[1].ToLower().Trim().Replace("/", "");
                if (com == "update")
                {
                    job = "Update";
                }
                if (com == "uninstall")
                {
                    job = "UnInstall";
                }
            }

            // The folder is created up front because Exec downloads into it and writes shortcut
            // files there without checking.
            TempPath = Path.GetTempPath() + "MarkScanTemp\\";
            Directory.CreateDirectory(TempPath);

            InstallPath = "c:\\MarkScan\\";
            // Branches on the exe file name compared in lower case, so a renamed copy such as
            // MarkScanSetting3.exe installs edition 3 into c:\MarkScan\MarkScan3\.
            string exe = Application.ExecutablePath;
            if (Path.GetFileName(exe).ToLower() == "markscansetting2.exe")
            {
                version = "2.1";
                MarkScanExeName = "MarkScan2.exe";
                MarkBuilderExeName = "MarkBuilder2.exe";
                InstallPath += "MarkScan2\\";
                InstallMarkScanName = "MarkScan2";
                InstallMarkBuilderName = "MarkBuilder2";
                SettingName = "MarkScanSetting2";
                InstallSekonicUsbDriver = 0;
            }
            else if (Path.GetFileName(exe).ToLower() == "markscansetting3.exe")
            {
                version = "3.1";
                MarkScanExeName = "MarkScan3.exe";
                MarkBuilderExeName = "MarkBuilder3.exe";
                InstallPath += "MarkScan3\\";
                InstallMarkScanName = "MarkScan3";
                InstallMarkBuilderName = "MarkBuilder3";
                SettingName = "MarkScanSetting3";
                InstallSekonicUsbDriver = 1;
            }
            else if (Path.GetFileName(exe).ToLower() == "markscansetting4.exe")
            {
                version = "4.1";
                MarkScanExeName = "MarkScan4.exe";
                MarkBuilderExeName = "MarkBuilder4.exe";
                InstallPath += "MarkScan4\\";
                InstallMarkScanName = "MarkScan4";
                InstallMarkBuilderName = "MarkBuilder4";
                SettingName = "MarkScanSetting4";
                InstallSekonicUsbDriver = 1;
            }
            else if (Path.GetFileName(exe).ToLower() == "markscansetting5.exe")
            {
                version = "5.1";
                MarkScanExeName = "MarkScan5.exe";
                MarkBuilderExeName = "MarkBuilder5.exe";
                InstallPath += "MarkScan5\\";
                InstallMarkScanName = "MarkScan5";
                InstallMarkBuilderName = "MarkBuilder5";
                SettingName = "MarkScanSetting5";
                InstallSekonicUsbDriver = 1;
            }
            else if (Path.GetFileName(exe).ToLower() == "markscansetting6.exe")
            {
                version = "6.1";
                MarkScanExeName = "MarkScan6.exe";
                MarkBuilderExeName = "MarkBuilder6.exe";
                InstallPath += "MarkScan6\\";
                InstallMarkScanName = "MarkScan6";
                InstallMarkBuilderName = "MarkBuilder6";
                SettingName = "MarkScanSetting6";
                InstallSekonicUsbDriver = 1;
            }
            else
            {
                // 正式リリースの準備
                if (exe.IndexOf("\\bin\\") > -1)
                {
                    // Reached when the exe has none of the edition names and its path contains
                    // \bin\. It copies itself to MarkScanSetting2.exe through
                    // MarkScanSetting6.exe, next to the original, and packs each copy into a zip
                    // of the same base name. Any failure in the sequence shows the error box and
                    // stops the remaining copies.
                    try
                    {
                        string src;
                        string dst;
                        string zip;

                        src = exe;
                        dst = exe.Replace("MarkScanSetting.exe", "MarkScanSetting2.exe");
                        zip = exe.Replace("MarkScanSetting.exe", "MarkScanSetting2.zip");
                        // Overwrites an earlier copy; the old zip is deleted next because
                        // ZipArchiveMode.Update would otherwise open it and add a second entry
                        // with the same name.
                        File.Copy(src, dst, true);
                        // zipファイルを削除する
                        if (File.Exists(zip)) File.Delete(zip);
                        // zipの作成
                        using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Update))
                        {
                            archive.CreateEntryFromFile(dst, Path.GetFileName(dst), CompressionLevel.Optimal);
                        }

                        dst = exe.Replace("MarkScanSetting.exe", "MarkScanSetting3.exe");
                        zip = exe.Replace("MarkScanSetting.exe", "MarkScanSetting3.zip");
                        File.Copy(src, dst, true);
                        // zipファイルを削除する
                        if (File.Exists(zip)) File.Delete(zip);
                        // zipの作成
                        using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Update))
                        {
                            archive.CreateEntryFromFile(dst, Path.GetFileName(dst), CompressionLevel.Optimal);
                        }

                        dst = exe.Replace("MarkScanSetting.exe", "MarkScanSetting4.exe");
                        zip = exe.Replace("MarkScanSetting.exe", "MarkScanSetting4.zip");
                        File.Copy(src, dst, true);
                        // zipファイルを削除する
                        if (File.Exists(zip)) File.Delete(zip);
                        // zipの作成
                        using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Update))
                        {
                            archive.CreateEntryFromFile(dst, Path.GetFileName(dst), CompressionLevel.Optimal);
                        }

                        dst = exe.Replace("MarkScanSetting.exe", "MarkScanSetting5.exe");
                        zip = exe.Replace("MarkScanSetting.exe", "MarkScanSetting5.zip");
                        File.Copy(src, dst, true);
                        // zipファイルを削除する
                        if (File.Exists(zip)) File.Delete(zip);
                        // zipの作成
                        using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Update))
                        {
                            archive.CreateEntryFromFile(dst, Path.GetFileName(dst), CompressionLevel.Optimal);
                        }

                        dst = exe.Replace("MarkScanSetting.exe", "MarkScanSetting6.exe");
                        zip = exe.Replace("MarkScanSetting.exe", "MarkScanSetting6.zip");
                        File.Copy(src, dst, true);
                        // zipファイルを削除する
                        if (File.Exists(zip)) File.Delete(zip);
                        // zipの作成
                        using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Update))
                        {
                            archive.CreateEntryFromFile(dst, Path.GetFileName(dst), CompressionLevel.Optimal);
                        }

                        MessageBox.Show("ＯＫ！　各バージョン用のインストーラーを作成しました。");
                    }
                    catch
                    {
                        MessageBox.Show("エラー！　各バージョン用のインストーラーの作成に失敗しました。");
                    }
                }
                else
                {
                    // Any other exe name outside a \bin\ path is refused, and the program quits
                    // without showing the form.
                    MessageBox.Show("ファイル名が不正です。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                Application.Exit();
                return;
            }

            lblSetup.Text = "MarkScan " + version + " のセットアップ";

            // 現在インストールされているバージョンを調べる
            if (File.Exists(InstallPath + MarkScanExeName))
            {
                var fileVersionInfo = FileVersionInfo.GetVersionInfo(InstallPath + MarkScanExeName);
                string[] ver = fileVersionInfo.FileVersion.Split('.');
                CurrentBuild = int.Parse(ver[3]);
            }

            // データベースに登録されている最新のバージョンを調べる
            try
            {
                // The reply is expected to contain a "build=<number>" line; a missing or
                // non-numeric value is treated the same as a failed connection and ends the
                // program.
                string url = BaseUrl + "dbjob.php?job=getBuild&version=" + version;
                string html = GetHtmlSource(url);
                if (!int.TryParse(getValue(html, "build"), out DatabaseBuild))
                {
                    MessageBox.Show("インターネットにアクセスできません。");
                    Application.Exit();
                    return;
                }
            }
            catch
            {
                MessageBox.Show("インターネットにアクセスできません。");
                Application.Exit();
                return;
            }

            // どのモードで起動するか判定する
            if (CurrentBuild == 0)
            {
                // Nothing installed, so only install can be chosen.
                radioInstall.Checked = true;
                radioInstall.Enabled = true;
                radioUpdate.Enabled = false;
                radioUnInstall.Enabled = false;
            }
            else if (CurrentBuild < DatabaseBuild)
            {
                // Example: installed build 35 and server build 37 select update and label it with
                // both numbers, and uninstall stays available.
                radioUpdate.Text = "アップデート（build:" + CurrentBuild.ToString() + " => build:" + DatabaseBuild.ToString() + "）";
                radioUpdate.Checked = true;
                radioInstall.Enabled = false;
                radioUpdate.Enabled = true;
                radioUnInstall.Enabled = true;
            }
            else
            {
                // Installed build equal to or newer than the server's: only uninstall is offered,
                // and the update button's text reports the current build while staying disabled.
                radioUpdate.Text = "最新のビルドがインストールされています（build:" + CurrentBuild.ToString() + "）";
                radioUnInstall.Checked = true;
                radioInstall.Enabled = false;
                radioUpdate.Enabled = false;
                radioUnInstall.Enabled = true;
            }

            // /update で起動された場合
            if (job == "Update")
            {
                // Tempフォルダを削除する
                if (Directory.Exists(InstallPath + "Temp\\"))
                {
                    // Clears any leftover extraction folder from an earlier update before deciding
                    // whether to update again.
                    Directory.Delete(InstallPath + "Temp\\", true);
                }

                // Update is enabled only when the server has a newer build; without one, or if the
                // user answers No, the /update start quits without showing the form.
                if (radioUpdate.Enabled == true)
                {
                    DialogResult dr = MessageBox.Show(InstallMarkScanName + " には、より新しいバージョンがあります。\r\n\r\nアップデートしますか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dr == DialogResult.Yes)
                    {
                        radioInstall.Enabled = false;
                        radioUnInstall.Enabled = false;
                        radioUpdate.Checked = true;
                    }
                    else
                    {
                        Application.Exit();
                        return;
                    }
                }
                else
                {
                    Application.Exit();
                    return;
                }
            }

            // /uninstall で起動された場合
            if (job == "UnInstall")
            {
                // Locks the form to uninstall when something is installed; with nothing installed
                // the normal install choice from above remains.
                if (radioUnInstall.Enabled== true)
                {
                    radioInstall.Enabled = false;
                    radioUpdate.Enabled = false;
                    radioUnInstall.Checked = true;
                }
            }

        }

        private void formMarkScanSetting_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Tempフォルダを削除する
            if (Directory.Exists(TempPath))
            {
                // Removed recursively with its downloaded zip and shortcut files; the existence
                // check matters because a completed update has already deleted it.
                Directory.Delete(TempPath, true);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Runs the chosen action synchronously on the UI thread. The radio buttons are mutually
        /// exclusive, so at most one of the three branches below does work.
        /// </summary>
        private void btnExec_Click(object sender, EventArgs e)
        {
            string src;
            string dst;

            // Used for the archive download in both the install and update branches.
            WebClient wc = new WebClient();

            radioInstall.Enabled = false;
            radioUpdate.Enabled = false;
            radioUnInstall.Enabled = false;
            btnExec.Enabled = false;
            btnCancel.Enabled = false;
            // Repaints the now-disabled controls at once, since the long download and copy work
            // below blocks the message loop.
            btnExec.Update();
            btnCancel.Update();
            radioInstall.Update();
            radioUpdate.Update();
            radioUnInstall.Update();

            // インストール
            if (radioInstall.Checked)
            {
                // InstallPathフォルダを削除する
                if (Directory.Exists(InstallPath))
                {
                    // An install replaces the whole target folder, so files from any earlier
                    // contents are removed first.
                    Directory.Delete(InstallPath, true);
                }

                // Archive name is built from edition and server build, for example version "2.1"
                // and build 37 give Archive/2_1_37_MarkScan.zip.
                string url = BaseUrl + "Archive/" + version.Replace(".", "_") + "_" + DatabaseBuild.ToString() + "_MarkScan.zip";
                wc.DownloadFile(url, TempPath + "MarkScan.zip");
                // Entry names in the archive are decoded as Shift_JIS; extraction throws if a
                // target file already exists, which the folder deletion above prevents.
                ZipFile.ExtractToDirectory(TempPath + "MarkScan.zip", InstallPath, Encoding.GetEncoding("shift_jis"));

                src = Application.ExecutablePath;
                dst = InstallPath + Path.GetFileName(src);
                // Copies this setup exe into the install folder so the setting shortcut and the
                // registry uninstall command can start it later.
                File.Copy(src, dst, true);

                MyCreateShortCut(InstallPath + MarkScanExeName, "", TempPath + InstallMarkScanName + ".lnk", "MarkScan " + version);
                MyCreateShortCut(InstallPath + MarkBuilderExeName, "", TempPath + InstallMarkBuilderName + ".lnk", "MarkBuilder " + version);
                // Points at the copied setup exe, not the running one, so the shortcut keeps
                // working after the temp download location is gone.
                MyCreateShortCut(dst, "", TempPath + SettingName + ".lnk", InstallMarkScanName + " の更新・削除 ");

                Application.DoEvents();

                // The MarkScan start-menu folder is shared by all editions, and each edition adds
                // its own three shortcuts with edition-numbered names.
                string StartMenuDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu) + "\\MarkScan\\";
                Directory.CreateDirectory(StartMenuDirectory);
                src = TempPath + InstallMarkScanName + ".lnk";
                dst = StartMenuDirectory + InstallMarkScanName + ".lnk";
                File.Copy(src, dst, true);
                src = TempPath + InstallMarkBuilderName + ".lnk";
                dst = StartMenuDirectory + InstallMarkBuilderName + ".lnk";
                File.Copy(src, dst, true);
                src = TempPath + SettingName + ".lnk";
                dst = StartMenuDirectory + SettingName + ".lnk";
                File.Copy(src, dst, true);

                // The desktop gets only the two program shortcuts, not the setup one.
                string DesktopDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory) + "\\";
                src = TempPath + InstallMarkScanName + ".lnk";
                dst = DesktopDirectory + InstallMarkScanName + ".lnk";
                File.Copy(src, dst, true);
                src = TempPath + InstallMarkBuilderName + ".lnk";
                dst = DesktopDirectory + InstallMarkBuilderName + ".lnk";
                File.Copy(src, dst, true);

                string exeFile = InstallPath + MarkScanExeName;
                int IconIndex = 0;

                string DisplayIcon = exeFile + "," + IconIndex.ToString();
                string DisplayName = InstallMarkScanName;
                string DisplayVersion = version;
                int Language = 409;
                string Publisher = "Example Publisher";
                // Both values run the installed setup copy with /uninstall, which Load maps to job
                // "UnInstall".
                string UninstallPath = InstallPath + Path.GetFileName(Application.ExecutablePath) + " /uninstall";
                string UninstallString = InstallPath + Path.GetFileName(Application.ExecutablePath) + " /uninstall";

                RegistryKey hklmRKey = Registry.LocalMachine;
                // CreateSubKey opens the key if it exists, and the edition's subkey named after
                // InstallMarkScanName is created or overwritten value by value.
                RegistryKey rkUninstall = hklmRKey.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\");
                RegistryKey rkMarkScan = rkUninstall.CreateSubKey(InstallMarkScanName);
                rkMarkScan.SetValue("DisplayIcon", DisplayIcon);
                rkMarkScan.SetValue("DisplayName", DisplayName);
                rkMarkScan.SetValue("DisplayVersion", DisplayVersion);
                rkMarkScan.SetValue("Language", Language, RegistryValueKind.DWord);
                rkMarkScan.SetValue("Publisher", Publisher);
                rkMarkScan.SetValue("UninstallPath", UninstallPath);
                rkMarkScan.SetValue("UninstallString", UninstallString);
                rkMarkScan.Close();

                // セコニックのUSBドライバーをインストールする
                if (InstallSekonicUsbDriver == 1)
                {
                    // Blocks until the driver installer from the extracted archive exits, so the
                    // completion message appears only afterwards.
                    var driverInstall = Process.Start(InstallPath + "SR-xxxxDriver\\DriverInstaller4.4.exe");
                    driverInstall.WaitForExit();
                }

                // The cancel button becomes the way to close the window; the other controls stay
                // disabled because the work is done.
                btnCancel.Text = "終了";
                MessageBox.Show(InstallMarkScanName + " のインストールを完了しました。");
                btnCancel.Enabled = true;
            }

            // アップデート
            if (radioUpdate.Checked)
            {
                // Tempフォルダを削除する
                if (Directory.Exists(InstallPath + "Temp\\"))
                {
                    // Clears the previous extraction target so ExtractToDirectory does not fail on
                    // existing files.
                    Directory.Delete(InstallPath + "Temp\\", true);
                }

                string url = BaseUrl + "Archive/" + version.Replace(".", "_") + "_" + DatabaseBuild.ToString() + "_MarkScan.zip";
                wc.DownloadFile(url, TempPath + "MarkScan.zip");
                // An update extracts into the Temp subfolder of the install folder rather than
                // over the installed files, and the downloaded zip is removed right after.
                ZipFile.ExtractToDirectory(TempPath + "MarkScan.zip", InstallPath + "Temp\\", Encoding.GetEncoding("shift_jis"));
                if (Directory.Exists(TempPath))
                {
                    Directory.Delete(TempPath, true);
                }

                // An interactive start keeps the window open with an exit button, while a /update
                // start closes as soon as the message is acknowledged.
                if (job == "")
                {
                    btnCancel.Text = "終了";
                    MessageBox.Show(InstallMarkScanName + " のアップデートを完了しました。");
                    btnCancel.Enabled = true;
                }
                else
                {
                    MessageBox.Show(InstallMarkScanName + " のアップデートを完了しました。");
                    Application.Exit();
                }
            }

            // アンインストール
            if (radioUnInstall.Checked)
            {
                // Runs from the installed folder when started through the uninstall entry, so the
                // files it deletes below exclude the program folder itself, which the batch script
                // handles after exit.
                MessageBox.Show(InstallMarkScanName + " をアンインストールします。", "情報", MessageBoxButtons.OK, MessageBoxIcon.Information);

                // アンインストール情報をレジストリから削除する
                try
                {
                    RegistryKey hklmRKey = Registry.LocalMachine;
                    RegistryKey rkUninstall = hklmRKey.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\");
                    // DeleteSubKey throws when the subkey is missing, and the empty catch lets
                    // shortcut and file removal continue in that case.
                    rkUninstall.DeleteSubKey(InstallMarkScanName);
                }
                catch { }

                // ショートカットを削除する
                string StartMenuDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu) + "\\MarkScan\\";
                dst = StartMenuDirectory + InstallMarkScanName + ".lnk";
                if (File.Exists(dst)) File.Delete(dst);
                dst = StartMenuDirectory + InstallMarkBuilderName + ".lnk";
                if (File.Exists(dst)) File.Delete(dst);
                dst = StartMenuDirectory + SettingName + ".lnk";
                if (File.Exists(dst)) File.Delete(dst);
                // The shared start-menu folder is removed only when no other edition's shortcuts
                // remain in it.
                if (Directory.Exists(StartMenuDirectory) && (!Directory.EnumerateFileSystemEntries(StartMenuDirectory).Any()))
                {
                    Directory.Delete(StartMenuDirectory);
                }

                string DesktopDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory) + "\\";
                dst = DesktopDirectory + InstallMarkScanName + ".lnk";
                if (File.Exists(dst)) File.Delete(dst);
                dst = DesktopDirectory + InstallMarkBuilderName + ".lnk";
                if (File.Exists(dst)) File.Delete(dst);

                // アンインストール処理
                Encoding enc = Encoding.GetEncoding("shift_jis");
                // Scripts go in the system temp root rather than TempPath, which FormClosing
                // deletes.
                string tempDir = System.IO.Path.GetTempPath();
                string vbs = tempDir + "UnInstallMarkScan.vbs";
                string bat = tempDir + "UnInstallMarkScan.bat";
                string s = "";
                string b = "";

                // VBS
                s = s + "set objShellApp = CreateObject(\"Shell.Application\")\r\n";
                s = s + "objShellApp.MinimizeAll\r\n";
                s = s + "MsgBox \"アンインストールを完了しました。\", vbInformation, \"情報\"\r\n";
                s = s + "objShellApp.UndoMinimizeALL\r\n";
                s = s + "set objShellApp = Nothing\r\n";
                // The small script minimises all windows, shows the completion message and
                // restores them; the batch file calls it by path.
                File.WriteAllText(vbs, s, enc);

                // BAT
                b = b + "rem @ECHO OFF\r\n";
                // The two-second pause gives this process time to exit after starting the batch
                // file, before its own folder is removed.
                b = b + "timeout /nobreak 2\r\n";
                // Both programs are killed by image name, so running instances do not block the
                // folder removal.
                b = b + "taskkill /F /IM " + MarkScanExeName + "\r\n";
                b = b + "taskkill /F /IM " + MarkBuilderExeName + "\r\n";
                b = b + "rmdir /S /Q " + InstallPath + "\r\n";
                // Without /S, rmdir removes c:\MarkScan only when no other edition's folder is
                // left inside it.
                b = b + "rmdir /Q c:\\MarkScan\r\n";
                b = b + "%temp%\\UnInstallMarkScan.vbs\r\n";
                b = b + "del /Q %temp%\\UnInstallMarkScan.vbs\r\n";
                // The batch file deletes the message script and finally itself.
                b = b + "del /Q " + bat + "\r\n";
                File.WriteAllText(bat, b, enc);

                ProcessStartInfo psInfo = new ProcessStartInfo
                {
                    FileName = bat,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    WorkingDirectory = tempDir
                };
                // Started without a window and not awaited; the form exits immediately afterwards.
                Process.Start(psInfo);

                Application.Exit();
            }

            return;
        }

        /// <summary>
        /// Writes a .lnk file at ShortCutFile that starts ExeFile with param, uses the exe's first
        /// icon and its folder as working directory, and carries ShortCutName as the description.
        /// The COM object from the fixed class ID is late-bound through dynamic, and its
        /// CreateShortcut result is saved and then released.
        /// </summary>
        private void MyCreateShortCut(string ExeFile, string param, string ShortCutFile, string ShortCutName)
        {
            var shellType = Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"));
            dynamic shell = Activator.CreateInstance(shellType);
            var shortCut = shell.CreateShortcut(ShortCutFile);
            shortCut.TargetPath = ExeFile;
            shortCut.IconLocation = ExeFile + ",0";
            shortCut.Arguments = param;
            shortCut.WorkingDirectory = Path.GetDirectoryName(ExeFile);
            shortCut.WindowStyle = 1;
            shortCut.Description = ShortCutName;
            shortCut.Save();

            // Releases the shortcut object and then the shell object, so neither COM reference
            // waits for garbage collection.
            Marshal.FinalReleaseComObject(shortCut);
            Marshal.FinalReleaseComObject(shell);
        }
    }
}
