/*
 * Finds the newest BeamNG.drive user folder under the local AppData profile. It then picks recent
 * .zip files from Downloads that contain a .jbeam entry and shows each one as a row with a label
 * and a checkbox. Install moves the checked archives into that folder's mods subfolder.
 * InitializeInstaller runs the steps in a fixed order: the user folder path, then the Downloads
 * filter into searchablefiles, then the archive check into validfiles, then the rows. validfiles
 * and checkBoxes are filled in the same order, so one index names the same mod in both, and
 * Refresh clears everything and runs the scan again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO.Compression;
using Errors;
using Warnings;

namespace BeamNg_Mod_installer
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Base folder for both the BeamNG user folder path and the Downloads path.
        /// </summary>
        public string userprofile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        public string appdatabeamng = null;
        public string validpath = null;
        public string downloads = null;

        /// <summary>
        /// searchablefiles holds the Downloads .zip files left after the age filter, and validfiles
        /// is the subset whose archive holds a .jbeam entry.
        /// </summary>
        private List<FileInfo> searchablefiles = new List<FileInfo>();
        private List<FileInfo> validfiles = new List<FileInfo>();

        /// <summary>
        /// One checkbox per validfiles entry, added at the same index as its file.
        /// </summary>
        private List<CheckBox> checkBoxes = new List<CheckBox>();

        public MainWindow()
        {
            InitializeComponent();
            InitializeInstaller();
        }
        private void InitializeInstaller()
        {
            // Order matters: GetValidModFiles reads searchablefiles set by the call before it, and
            // AddStackElement reads validfiles.
            GetModsFolder();
            GetDownloadsFolderAndPickValidFiles();
            GetValidModFiles();

            BeamNGFolder.Content = validpath;


            AddStackElement();
        }
        private void Install_Click(object sender, RoutedEventArgs e)
        {
            InstallMods();
        }
        private void FatalError(string error)
        {
            System.Windows.MessageBox.Show(error, "Mod Installer", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            System.Windows.Application.Current.Shutdown();
        }
        private void Warn(string error)
        {
            System.Windows.MessageBox.Show(error, "Mod Installer", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        }
        
        

        private void GetModsFolder()
        {
            string beamng = @"\AppData\Local\BeamNG.drive"; //Folder where beamng stores all user files
            string beamngFolder = userprofile + beamng;
            if (!Directory.Exists(beamngFolder))
            {
                FatalError(Errors.Errors.BeamNGModFolderNotFound);
                return;
            }
            string[] beamngfolders = Directory.GetDirectories(beamngFolder); //Folders with names equal to beamngversion
            if(beamngfolders.Length<1)
            {
                FatalError(Errors.Errors.BeamNGModFolderNotFound);
                return;
            }
            // Each version folder name is parsed as a number with the invariant culture, so a dot
            // is always the decimal mark; for folders 0.30 and 0.31 the max is 0.31 at index 1.
            float[] beamngfloats = new float[beamngfolders.Length];
            for (int i = 0; i < beamngfolders.Length; i++)
            {
                DirectoryInfo dirinfo= new DirectoryInfo(beamngfolders[i]);
                beamngfloats[i] = float.Parse(dirinfo.Name, CultureInfo.InvariantCulture);
            }
            float max = beamngfloats.Max(); //Get newest beamng version folder
            int maxindex = beamngfloats.ToList().IndexOf(max); //Get newest folder to index in beamngfolders
            // GetDirectories returns full paths, so Path.Combine returns that entry unchanged and
            // validpath becomes the newest version folder itself.
            validpath = Path.Combine(beamngFolder, beamngfolders[maxindex]); //SET MODS FOLDER!
        }
        private void GetDownloadsFolderAndPickValidFiles()
        {
            string downloadsFolder = userprofile + @"\Downloads";
            if (!System.IO.Directory.Exists(downloadsFolder))
            {
                FatalError(Errors.Errors.CannotFindDownloads);
                return;
            }

            downloads = downloadsFolder;

            DirectoryInfo d = new DirectoryInfo(downloadsFolder);
            // Files are sorted newest first, which the age cut below depends on.
            List<FileInfo> files = d.GetFiles().OrderByDescending(f => f.LastWriteTime).SkipWhile(f => f.Attributes.HasFlag(FileAttributes.Hidden | FileAttributes.System)).ToList();
            if(files.Count < 1)
            {
                Warn(Warnings.Warnings.DownloadsEmpty); //Downloads folder is empty
                return;
            }

            List<int> filesDaysSinceDownloaded = new List<int>();
            filesDaysSinceDownloaded.Capacity = files.Count + 1;


            DateTime today = System.DateTime.Today; //For checking in days
            for(int i = 0; i < files.Count; i++)
            {
                TimeSpan span = today - files[i].LastWriteTime;
                filesDaysSinceDownloaded.Add(span.Days);
            }
            // -10 means no file passed the age limit; any real cut index is 0 or more, so the
            // check below only triggers after a match.
            int skipFilesAfter = -10;
            for(int i = 0; i < filesDaysSinceDownloaded.Count; i++)
            {
                // Because the list is newest first, every file after the first one older than 62
                // days is at least as old; if index 3 is 70 days old, RemoveRange keeps indices 0
                // to 2.
                if (filesDaysSinceDownloaded[i] > 62) //62 days is approximately 2 months   
                {
                    skipFilesAfter = i; //Selecting files that are 2 months old
                    break;
                }
            }
            if (skipFilesAfter > -10)
            {
                files.RemoveRange(skipFilesAfter, files.Count - skipFilesAfter);
                filesDaysSinceDownloaded.RemoveRange(skipFilesAfter, filesDaysSinceDownloaded.Count - skipFilesAfter);
            }
            if (files.Count < 1)
            {
                Warn(Warnings.Warnings.DownloadsOld);
                return;
            }

            // Non-.zip files are dropped here; i-- re-checks the same index after a removal, since
            // the next file has shifted into it.
            for(int i=0; i < files.Count; i++)
            {
                if(files[i].Extension != ".zip") {
                    files.Remove(files[i]);
                    filesDaysSinceDownloaded.Remove(filesDaysSinceDownloaded[i]);
                    i--;
                }
            }
            if (files.Count < 1)
            {
                Warn(Warnings.Warnings.DownloadsUnzipped);
            }

            // Even when the warning above fires, the (possibly empty) list is still stored so
            // later steps find nothing to check.
            this.searchablefiles = files;
        }
        private void GetValidModFiles()
        {
            foreach(FileInfo file in searchablefiles)
            {
                bool isvalid = false;
                try
                {
                    // The zip counts as a mod if any entry path ends in .jbeam; the first match
                    // stops the scan of entries.
                    using (ZipArchive archive = ZipFile.OpenRead(file.FullName)) //Checking if zip is valid beamng mod
                    {
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            if(entry.FullName.EndsWith(".jbeam"))
                            {
                                isvalid = true; //File is valid mod, final filtering
                                break;
                            }
                        }
                        if(isvalid)
                        {
                            validfiles.Add(file);
                        }
                    }
                }
                catch (Exception ex) when (ex is InvalidDataException || ex is IOException)
                {
                    // A broken or locked archive is not a valid mod, so it is left out of the list.
                }
            }
        }
        /// <summary>
        /// Builds one row per valid file, holding the file name label and a checkbox that starts
        /// checked, and appends the checkbox to checkBoxes in validfiles order.
        /// </summary>
        private void AddStackElement()
        {
            foreach (FileInfo file in validfiles)
            {
                DockPanel dPanel = new DockPanel();
                dPanel.Width = 578; //Changed in designer manually. Designer limit - 578
                dPanel.VerticalAlignment = VerticalAlignment.Top;
                dPanel.HorizontalAlignment = HorizontalAlignment.Left;
                dPanel.Background = this.Background;

                Label label = new Label();
                label.Content = file.Name;
                label.Background = this.Background.Clone();
                label.Foreground = this.BeamNGFolder.Foreground.Clone();
                label.VerticalAlignment = VerticalAlignment.Top;
                label.HorizontalAlignment = HorizontalAlignment.Left;
                label.FontSize = 12;
                dPanel.Height = label.Height;
                dPanel.Margin = new Thickness(1);

                CheckBox CHBox = new CheckBox();
                CHBox.IsChecked = true;
                CHBox.Content = "";
                CHBox.Visibility = Visibility.Visible;
                CHBox.HorizontalAlignment = HorizontalAlignment.Right;
                CHBox.VerticalAlignment = VerticalAlignment.Center;
                CHBox.Margin = new Thickness(0, 0, 17, 0);
                CHBox.Background = Install.Foreground.Clone(); //Cloning because cloning copies objects, to reference 2 different objects I clone the same ones
                CHBox.Foreground = Install.BorderBrush.Clone();

                dPanel.Children.Add(label);
                dPanel.Children.Add(CHBox);
                checkBoxes.Add(CHBox);
                Stack.Children.Add(dPanel);
            }
        }
        private void CheckAll(object sender, RoutedEventArgs e)
        {
            foreach(CheckBox cb in checkBoxes)
            {
                cb.IsChecked = true;
            }
        }
        private void UncheckAll(object sender, RoutedEventArgs e)
        {
            foreach (CheckBox cb in checkBoxes)
            {
                cb.IsChecked = false;
            }
        }
        /// <summary>
        /// Moves each checked archive that still exists from Downloads into validpath\mods,
        /// replacing a file of the same name there, then rescans so the moved files drop out of the
        /// list.
        /// </summary>
        private void InstallMods()
        {
            if(validfiles.Count < 1)
            {
                Warn(Warnings.Warnings.DownloadsEmpty);
                return;
            }
            if (!Directory.Exists(validpath + @"\mods"))
            {
                FatalError(Errors.Errors.BeamNGModFolderNotFound);
                return;
            }
            foreach (FileInfo file in validfiles)
            {
                // Uses the shared index to find this file's checkbox; File.Exists skips archives
                // that were removed after the scan.
                if(File.Exists(file.FullName) && checkBoxes[validfiles.IndexOf(file)].IsChecked == true)
                {
                    // File.Delete does nothing when the target is missing; removing an existing
                    // copy first keeps File.Move from failing on an existing destination.
                    System.IO.File.Delete(validpath + @"\mods" + @"\" + file.Name);
                    System.IO.File.Move(file.FullName, validpath + @"\mods" + @"\" + file.Name);
                }
            }
            System.Windows.MessageBox.Show("Mods installed!");
            RefreshMods();

        }
        
        private void Refresh(object sender, RoutedEventArgs e)
        {
            RefreshMods();
        }
        /// <summary>
        /// Lists are cleared first because the scan methods and AddStackElement only append;
        /// without this, rows would repeat and the file and checkbox indexes would drift apart.
        /// </summary>
        private void RefreshMods()
        {
            Stack.Children.Clear();
            checkBoxes.Clear();
            searchablefiles.Clear();
            validfiles.Clear();
            InitializeInstaller();
        }
    }
}
