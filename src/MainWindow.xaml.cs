/*
 * Runs a WPF tool that lists document files, reads each one's text and counts words, characters,
 * lines and pages, then prices each file at a per-unit rate. Files enter FileList from the
 * open-file dialog, by drag and drop, or from a folder scan. BtnStart_Click then runs
 * DataExtractor, which sends each file in turn through ReadFileContent to a reader for its format;
 * every reader ends in UpdateList, which sets the row's counts, amount and status and the running
 * totals on the UI thread. One PauseOrCancelTokenSource, the stopProcess flag and the static
 * IsProcessing flag work together for pause, stop, and deciding which handlers respond.
 * FilesHolder keeps a copy of the list so filters, clear and undo can rebuild FileList, while one
 * progress window and a one-second timer report status. Login, licence checks and registration
 * dialogs decide whether the save commands may write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Media;
using System.Timers;
using System.Collections;
using ObsaTra.Models;
using System.Data;
using ExcelDataReader;
using System.Text.RegularExpressions;
using Demo;
using ObsaTra.Dialogs;
using System.IO.Compression;
using LINQtoCSV;
using UglyToad.PdfPig;
using ArrayToExcel;
using Word = Microsoft.Office.Interop.Word;
using Excel = Microsoft.Office.Interop.Excel;
using System.Threading;

namespace ObsaTra
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Cleared by ReadFileContent and by the readers before each file and before each error
        /// report, and handed to UpdateList with the error text.
        /// </summary>
        List<string> EmailsFetched = new List<string>();
        /// <summary>
        /// Buffer shared by the zip and spreadsheet readers: each entry or row is added as one
        /// string, then all are joined with spaces into the file's text. Because it is one instance
        /// field, only one file can be read at a time.
        /// </summary>
        List<string> TextHolder = new List<string>();
        /// <summary>
        /// Folder under the roaming ApplicationData folder whose last part is
        /// AppsVariables.App_Name; AppAllowed creates it when missing, and LoadSettings builds the
        /// auto-save CSV path inside it.
        /// </summary>
        public string AutoSaveDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dorvivan\\" + AppsVariables.App_Name;
        /// <summary>
        /// The user's Personal folder; it is where btnInitialDir_Click opens its picker, and the
        /// value TxtInitialDir gets back when settings are reset to defaults.
        /// </summary>
        public string InitialDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// Times a run for lblProcessTime: ShowProgressBar restarts it from zero, Pause stops it,
        /// Resume starts it again, and HideProgressBar stops it at the end.
        /// </summary>
        readonly Stopwatch Stop_Watch = new Stopwatch();
        bool auto_start = true, list_dupes = true;
        /// <summary>
        /// Path of the file being read now; ReadFileContent sets it, and StringToEmail and
        /// StringToPhone copy it and its file name into each result row.
        /// </summary>
        public string CurrentFilePath = "";
        /// <summary>
        /// ctrSno numbers extracted items and goes back to 1 in StartProgress; ctrFolder numbers
        /// rows added from folders and is set to the list size plus one before each folder is
        /// scanned.
        /// </summary>
        private int ctrSno = 1, ctrFolder = 1;
        /// <summary>
        /// The progress window that UpdateProgress, UpdateList and the handlers show, hide and
        /// retitle. ShowProgressBar and HideProgressBar replace it with a new instance, so code
        /// must always go through this field and never keep an older reference.
        /// </summary>
        ProgressDialog proDialog = new ProgressDialog();
        /// <summary>
        /// Copied from ChkOverwriteFileList each time files are added; when true, FileList is
        /// emptied before the new paths go in.
        /// </summary>
        bool overwrite_list;
        /// <summary>
        /// Copied from ChkAutoFilterFiles; with file type setting 9, FetchFilesFromDirectory drops
        /// paths whose ending is in AppsVariables.lstRestricted.
        /// </summary>
        private bool auto_filter;
        List<FileIcons> lstFileIcons = new List<FileIcons>();
        /// <summary>
        /// Passwords from txtPasscodes, split on commas by StartProgress; the PDF reader gets the
        /// whole list, and the Word and Excel fallbacks try them in order until one opens the file.
        /// </summary>
        private List<string> passcodes = new List<string>();
        string tempContainer = "";
        List<EmailDetail> EmailHolder = new List<EmailDetail>();
        /// <summary>
        /// Set by the Save-only-items check box: true keeps every column in SaveToXLS, false makes
        /// it write only the Data column.
        /// </summary>
        private bool SaveAllColumns = true;
        /// <summary>
        /// Fills the restricted-extension list and the icon table right after the XAML is built;
        /// login and licensing start later, from Window_Loaded.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            LoadRestrictedFormats();
            LoadIcons();
        }

        /// <summary>
        /// Items found in files; the save handlers refuse to run while it holds nothing.
        /// </summary>
        public static List<EmailDetail> EmailList = new List<EmailDetail>();
        /// <summary>
        /// Rebuilt by RefreshFileFilters with one entry per distinct extension in FileList and a
        /// count; OpenFileFilterDialog later keeps the files whose entry is checked.
        /// </summary>
        public static List<FileFilterList> FileExtensions = new List<FileFilterList>();
        public static List<EmailDomainStats> EmailDomainFilter = new List<EmailDomainStats>();
        public static List<EmailUserStats> EmailUserFilter = new List<EmailUserStats>();
        public static List<EmailDetail> EmailNumberFilter = new List<EmailDetail>();
        private List<EmailDetail> EmailAllList { get; set; }
        private List<EmailDetail> EmailUniqueList { get; set; }
        /// <summary>
        /// Full copy of the file list behind filtering and clearing, so a filtered or cleared list
        /// can be rebuilt; RestoreFileList removes duplicate paths when it copies back. Only the
        /// reference is readonly: the contents are cleared and refilled freely.
        /// </summary>
        public static readonly List<FileDetail> FilesHolder = new List<FileDetail>();
        /// <summary>
        /// The list bound to lstFileList. Several methods replace it with a new List object
        /// (deduplication in FetchFilesFromDirectory, the up and down moves), so each of them
        /// rebinds ItemsSource and FileView right after.
        /// </summary>
        public static List<FileDetail> FileList = new List<FileDetail>();
        /// <summary>
        /// Default address pattern; its character classes hold capital letters only, so lower-case
        /// text matches only if the pattern is run with a case-insensitive option.
        /// </summary>
        public static string RegExPattern = "[A-Z0-9._%+-]+@[A-Z0-9.-]+\\.[A-Z]{2,6}";
        public static string CustomRegExPattern = "";
        /// <summary>
        /// Anchored at both ends, so the whole string must be one number such as '(555) 123-4567'
        /// or '555-123-4567'.
        /// </summary>
        public static string RegExPatternUsaNo = @"^(\([0-9]{3}\) |[0-9]{3}-)[0-9]{3}-[0-9]{4}$";
        /// <summary>
        /// SaveToXLS adds a Domain column only while this equals "Email".
        /// </summary>
        public static String CurrentExtractCommand = "Email";
        /// <summary>
        /// Same folder as AutoSaveDir but static; the Word and Excel fallbacks write their
        /// fixed-name temporary copies here.
        /// </summary>
        public static string AutoSaveDirTxt = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Dorvivan\\" + AppsVariables.App_Name;

        /// <summary>
        /// True while files are listed or counted; most handlers return at once while it is set,
        /// and Stop clears it.
        /// </summary>
        public static bool IsProcessing = false;
        public static string CurrentFile = "";

        /// <summary>
        /// Default view over FileList used for refreshing and for column sorting; it must be
        /// fetched again whenever FileList is replaced by a new List.
        /// </summary>
        ICollectionView FileView, EmailView;
        /// <summary>
        /// Set by Stop and read between files, archive entries, sheet rows, PDF pages and folders,
        /// so a stop takes effect at the next such check.
        /// </summary>
        bool stopProcess = false;
        /// <summary>
        /// When true, UpdateProgress and UpdateList show the progress window instead of the inline
        /// bar; double-clicking the bar sets it and minimising the window clears it.
        /// </summary>
        internal static bool OpenProDialog = false;
        /// <summary>
        /// Tells OpenFileFilterDialog whether FileList is already a filtered subset of FilesHolder.
        /// </summary>
        public static bool FileFilterApplied = false;
        /// <summary>
        /// True from a pause or stop request until it is resolved; UpdateList then stops touching
        /// the progress window and totals, and UpdateProgress hides the bar inside that window.
        /// </summary>
        bool TaskCancellingOrPausing = false;

        public static bool FilterApplied = false;
        public static int FilterCount = 0;


        /// <summary>
        /// Ticks once a second to show elapsed time and memory use; ShowProgressBar stops the old
        /// one and makes a new one for each run.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Source of the pause/cancel token handed to the readers and file adders; a new one is
        /// made for each run or add, and DataExtractor sets it to null when a run ends.
        /// </summary>
        private PauseOrCancelTokenSource cts;
        private int ctrAll = 0;

        /// <summary>
        /// When set, StringToEmail and StringToPhone append " » " and this value to the source
        /// name; ReadFileContent clears it at the start of each file.
        /// </summary>
        string ZipEntry;

        /// <summary>
        /// Counts double-clicks on the status area for the reset in Status_MouseDoubleClick.
        /// </summary>
        private int resetApp = 0;

        public class MyModel
        {
            public string Name { get; set; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Reading the revision can fail; the error is ignored and App_Revision keeps its
            // earlier value, which AppVerification later sends to the server.
            try
            {
                AppsVariables.App_Revision = Assembly.GetExecutingAssembly().GetName().Version.Revision;
            }
            catch (Exception)
            {
            }
            // AppLogin disables this window and shows the login dialog without blocking, so
            // Window_Loaded returns at once.
            this.AppLogin();
        }


        private void btnSignOut_Click(object sender, RoutedEventArgs e)
        {
            // Nothing in this method turns the window back on; the login dialog receives this
            // window as its argument.
            this.IsEnabled = false;
            var win2 = new LoginDialog(this)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow
            };
            win2.Show();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Reacts only when the sender is this window.
            if (sender is MainWindow)
            {
                //for checking minimized state
                if (WindowState == WindowState.Minimized)
                {
                    // Minimising hides the progress window and clears OpenProDialog, so later
                    // updates keep it hidden until the user double-clicks the bar again.
                    OpenProDialog = false;
                    proDialog.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    // On restore the window stays hidden while idle; the stop-or-pause check below
                    // runs last, so a pending stop or pause shows it even when idle.
                    if (!IsProcessing)
                    {
                        proDialog.Visibility = System.Windows.Visibility.Hidden;
                    }
                    if (stopProcess || TaskCancellingOrPausing)
                    {
                        proDialog.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var exit = Fun.Alert("Exiting ...", "Do you want to exit app?", "YES", "exit.png");
            // Only an explicit false answer cancels the close; true or null lets the window close
            // and the app shut down.
            if (exit.ShowDialog() == false)
            {
                e.Cancel = true;
                return;
            }
            // Ends the application, which closes every window it still has open.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Appends to the shared AppsVariables.lstRestricted, which FetchFilesFromDirectory
        /// compares against each path in lower case for file type 9 with Skip Unsupported set. Each
        /// call adds every entry again, so it is run once, from the constructor.
        /// </summary>
        private void LoadRestrictedFormats()
        {
            AppsVariables.lstRestricted.Add(".woff");
            AppsVariables.lstRestricted.Add(".woff2");
            AppsVariables.lstRestricted.Add(".ttf");
            AppsVariables.lstRestricted.Add(".eot");
            AppsVariables.lstRestricted.Add(".webp");

            AppsVariables.lstRestricted.Add(".zip");
            AppsVariables.lstRestricted.Add(".7zip");
            AppsVariables.lstRestricted.Add(".rar");
            AppsVariables.lstRestricted.Add(".exe");
            AppsVariables.lstRestricted.Add(".dll");

            AppsVariables.lstRestricted.Add(".png");
            AppsVariables.lstRestricted.Add(".bmp");
            AppsVariables.lstRestricted.Add(".ico");
            AppsVariables.lstRestricted.Add(".jpg");
            AppsVariables.lstRestricted.Add(".gif");
            AppsVariables.lstRestricted.Add(".jpeg");
            AppsVariables.lstRestricted.Add(".svg");
            AppsVariables.lstRestricted.Add(".tiff");
            AppsVariables.lstRestricted.Add(".tif");
            AppsVariables.lstRestricted.Add(".apng");

            AppsVariables.lstRestricted.Add(".avi");

            AppsVariables.lstRestricted.Add(".css");

            AppsVariables.lstRestricted.Add(".mp3");
            AppsVariables.lstRestricted.Add(".mp4");
            AppsVariables.lstRestricted.Add(".mpg");
            AppsVariables.lstRestricted.Add(".mov");
            AppsVariables.lstRestricted.Add(".mkv");
            AppsVariables.lstRestricted.Add(".wav");
            AppsVariables.lstRestricted.Add(".mpeg");
            AppsVariables.lstRestricted.Add(".wma");
            AppsVariables.lstRestricted.Add(".flv");

            AppsVariables.lstRestricted.Add(".otf");
            AppsVariables.lstRestricted.Add(".msi");
            AppsVariables.lstRestricted.Add(".iso");
            AppsVariables.lstRestricted.Add(".3gp");

            AppsVariables.lstRestricted.Add(".psd");
            AppsVariables.lstRestricted.Add(".cdr");
            AppsVariables.lstRestricted.Add(".ai");
            AppsVariables.lstRestricted.Add(".indd");
            AppsVariables.lstRestricted.Add(".idxml");
            AppsVariables.lstRestricted.Add(".eps");
            AppsVariables.lstRestricted.Add(".ps");
            AppsVariables.lstRestricted.Add(".xcf");
        }

        public Response<object> licenseResponse { get; set; }

        public LicenseInfo licenseInfo { get; set; }

        /// <summary>
        /// Posts the saved credentials, app data and machine id to the verify endpoint of the main
        /// server, then to the fallback server when the reply's title contains "Error". The reply
        /// is then applied to settings and alert buttons on the UI thread.
        /// </summary>
        private async Task AppVerification()
        {
            this.licenseResponse = null;
            var machineId = Properties.Settings.Default.MachineId;
            // A blank stored machine id is replaced here by one generated from the hardware and
            // the app code; this method does not write the new value back to settings.
            if (string.IsNullOrEmpty(machineId))
            {
                machineId = HardwareInfo.GenerateUID(AppsVariables.App_Code);
            }
            var CustLogin = new Json
            {
                Password = Properties.Settings.Default.Password,
                AppId = AppsVariables.App_Id,
                AppCode = AppsVariables.App_Code,
                AppName = AppsVariables.App_Name,
                MachineId = machineId,
                AppRelease = AppsVariables.App_Revision,
                Email = Properties.Settings.Default.UserEmail
            };
            // resp.title is read without a null check, so the client has to return a response
            // object even when the request fails.
            var resp = await LicenseClient.PostRequest(CustLogin, AppsVariables.ApiBase + "verify", Properties.Settings.Default.ApiServer);
            if (resp.title.Contains("Error"))
            {
                resp = await LicenseClient.PostRequest(CustLogin, AppsVariables.ApiBase + "verify", Properties.Settings.Default.ApiFallServer);
            }

            // BeginInvoke is awaited, so this method finishes only after the settings and alert
            // buttons have been updated, which AppAllowed relies on when it reads Registered next.
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.licenseInfo = resp.LicenseInfo;

                // A reply without LicenseInfo leaves every saved setting and every alert button as
                // it was.
                if (this.licenseInfo != null)
                {
                    Properties.Settings.Default.LicenseStatus = this.licenseInfo.LicenseStatus;
                    Properties.Settings.Default.Registered = this.licenseInfo.Registered;
                    // AppRegistered is set to 0 first and back to 1 only for a registered reply,
                    // so a licence that is no longer registered clears it.
                    Properties.Settings.Default.AppRegistered = 0;
                    if (this.licenseInfo.Registered)
                    {
                        Properties.Settings.Default.AppVariant = this.licenseInfo.AppVariant;
                        Properties.Settings.Default.AppRegistered = 1;
                        Properties.Settings.Default.KeyId = this.licenseInfo.KeyId;
                    }
                    // Persists status, variant and key id so later checks of Registered in this
                    // class read the server's answer.
                    Properties.Settings.Default.Save();
                    AppsVariables.Update_Message = this.licenseInfo.UpdateMsg;
                    AppsVariables.Custom_Message = this.licenseInfo.CustomMsg;
                    // All alert items are hidden first and shown again only for messages that are
                    // present.
                    this.mnuAlertPanel.Visibility = Visibility.Hidden;
                    this.btnCustomAlert.Visibility = Visibility.Hidden;
                    this.btnUpdateAlert.Visibility = Visibility.Hidden;
                    if (!string.IsNullOrEmpty(AppsVariables.Update_Message))
                    {
                        this.mnuAlertPanel.Visibility = Visibility.Visible;
                        // Headers show at most 20 characters plus "...": a 35-character message
                        // shows its first 20, a 5-character one all 5, both with the dots added.
                        this.btnUpdateAlert.Header = (AppsVariables.Update_Message.Length > 20 ? AppsVariables.Update_Message.Substring(0, 20) : AppsVariables.Update_Message) + "...";
                        this.btnUpdateAlert.Visibility = Visibility.Visible;
                    }
                    if (!string.IsNullOrEmpty(AppsVariables.Custom_Message))
                    {
                        this.mnuAlertPanel.Visibility = Visibility.Visible;
                        this.btnCustomAlert.Header = (AppsVariables.Custom_Message.Length > 20 ? AppsVariables.Custom_Message.Substring(0, 20) : AppsVariables.Custom_Message) + "...";
                        this.btnCustomAlert.Visibility = Visibility.Visible;
                    }
                }
            }));
        }

        /// <summary>
        /// Routes the user by stored state: never signed up opens signup, signed up but
        /// unregistered opens registration, and a registered user calling with saveCommand false
        /// (the licence buttons) gets the registration dialog as licence info. The result is the
        /// Registered setting after any dialog closes, so save commands go on only for registered
        /// installs.
        /// </summary>
        private bool AuthenticateApp(bool saveCommand = true)
        {
            try
            {
                if (!Properties.Settings.Default.Registered && Properties.Settings.Default.UserRegistered.Equals(0))
                {
                    this.AppSignup();
                    return Properties.Settings.Default.Registered;
                }
                if (!Properties.Settings.Default.Registered)
                {
                    this.AppRegister();
                    return Properties.Settings.Default.Registered;
                }
                // Both branches above return, so Registered is already true here; a save command
                // passes true and skips the dialog.
                if (Properties.Settings.Default.Registered && !saveCommand)
                {
                    this.IsEnabled = false;
                    // Shown non-modally with the main window disabled, unlike the signup and
                    // register dialogs, which block until closed.
                    var win2 = new RegistrationDialog(this)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow
                    };
                    win2.Show();
                }
            }
            catch (Exception)
            {
            }
            // Exceptions from the dialogs are swallowed; the caller still gets the current
            // Registered setting.
            return Properties.Settings.Default.Registered;
        }

        /// <summary>
        /// Disables the main window and shows the login dialog non-modally; the dialog receives
        /// this window.
        /// </summary>
        private void AppLogin(bool GuestLoginAllowed = true)
        {
            this.IsEnabled = false;
            var win1 = new LoginDialog(this)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow
            };
            // Guest login is offered only when allowed by the caller and the user has never
            // registered (UserRegistered equals 0).
            if (GuestLoginAllowed && Properties.Settings.Default.UserRegistered.Equals(0))
            {
                win1.btnGuestLogin.Visibility = Visibility.Visible;
            }
            win1.Show();
        }

        /// <summary>
        /// Loads settings into the controls, locks the licence buttons while AppVerification
        /// queries the server, then labels them by the Registered flag it saved and makes sure
        /// AutoSaveDir exists.
        /// </summary>
        public async Task AppAllowed()
        {
            this.LoadSettings();
            this.btnRegister.IsEnabled = false;
            this.mnuActivate.IsEnabled = false;
            // Placeholder text while the licence request is awaited.
            this.btnRegister.Header = "Getting License Info...";
            this.mnuUserPanel.Label = Properties.Settings.Default.UserName;
            await this.AppVerification();
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Properties.Settings.Default.Registered)
                {
                    this.btnRegister.Header = "License Info";
                    this.btnManage.Visibility = Visibility.Visible;
                }
                else
                {
                    this.btnRegister.Header = "Register App";
                    this.btnManage.Visibility = Visibility.Collapsed;
                }
                this.btnRegister.IsEnabled = true;
                this.mnuActivate.IsEnabled = true;
                if (!Directory.Exists(AutoSaveDir))
                {
                    Directory.CreateDirectory(AutoSaveDir);
                }
            }));
        }

        /// <summary>
        /// Modal signup; on success the user label shows the saved name and registration may
        /// follow.
        /// </summary>
        private void AppSignup()
        {
            var win = new SignupDialog(this)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            // ShowDialog blocks, so the label and the registration check below see what the dialog
            // saved.
            bool? result = win.ShowDialog();
            if (result == true)
            {
                this.mnuUserPanel.Label = Properties.Settings.Default.UserName;
                // Registration follows signup only when the app is not yet registered and
                // AppsVariables.ErrorState equals 1.
                if (Properties.Settings.Default.AppRegistered == 0 && AppsVariables.ErrorState == 1)
                {
                    this.AppRegister();
                }
            }

        }

        /// <summary>
        /// Modal, so AuthenticateApp reads Registered only after this dialog has closed.
        /// </summary>
        private void AppRegister()
        {
            var win = new RegistrationDialog(this)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            win.ShowDialog();
        }

        private void mnuCheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            this.AppUpdate();
        }

        /// <summary>
        /// Both licence entries pass saveCommand false, so a registered user sees the registration
        /// dialog as licence info instead of nothing.
        /// </summary>
        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            this.AuthenticateApp(false);
        }

        private void mnuActivate_Click(object sender, RoutedEventArgs e)
        {
            this.AuthenticateApp(false);
        }

        /// <summary>
        /// Shown non-modally with the main window disabled; nothing here enables it again.
        /// </summary>
        private void AppAbout()
        {
            this.IsEnabled = false;
            var win = new AboutDialog()
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            win.Show();
        }

        /// <summary>
        /// Static so it can be called through the class; it disables Application.Current.MainWindow
        /// and leaves one tab visible: "Issue" keeps the issue tab, "Feature" the feature tab, and
        /// any other value, such as "Enquiry", the enquiry tab.
        /// </summary>
        internal static void AppContact(string feed)
        {
            Application.Current.MainWindow.IsEnabled = false;
            var win = new ContactDialog()
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            if (feed.Equals("Issue"))
            {
                win.tabEnquiry.Visibility = Visibility.Collapsed;
                win.tabFeature.Visibility = Visibility.Collapsed;
            }
            else if (feed.Equals("Feature"))
            {
                win.tabEnquiry.Visibility = Visibility.Collapsed;
                win.tabIssue.Visibility = Visibility.Collapsed;
            }
            else
            {
                win.tabIssue.Visibility = Visibility.Collapsed;
                win.tabFeature.Visibility = Visibility.Collapsed;
            }
            win.Show();
        }

        /// <summary>
        /// Same pattern as AppAbout for the update dialog; mnuCheckUpdate and btnOrder both open
        /// it.
        /// </summary>
        private void AppUpdate()
        {
            this.IsEnabled = false;
            var win = new UpdateDialog()
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            win.Show();
        }

        /// <summary>
        /// Each lower-case extension is listed once; several share an image, such as .doc and .dot,
        /// or the html image for .mht, .htm, .chtml and .shtml.
        /// </summary>
        private void LoadIcons()
        {
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/pdf.png", Extension = ".pdf" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/docx.png", Extension = ".docx" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/doc.png", Extension = ".doc" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/doc.png", Extension = ".dot" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/docx.png", Extension = ".docm" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/docx.png", Extension = ".dotm" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/docx.png", Extension = ".dotx" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/txt.png", Extension = ".txt" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/rtf.png", Extension = ".rtf" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/html.png", Extension = ".mht" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/html.png", Extension = ".html" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/xml.png", Extension = ".xml" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/odt.png", Extension = ".odt" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/xps.png", Extension = ".xps" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/csv.png", Extension = ".csv" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/xlsx.png", Extension = ".xlsx" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/xls.png", Extension = ".xls" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/ods.png", Extension = ".ods" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/xlsx.png", Extension = ".xltx" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/xlsx.png", Extension = ".xltm" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/xls.png", Extension = ".xlt" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/img.png", Extension = ".png" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/pptx.png", Extension = ".pptm" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/pptx.png", Extension = ".ppt" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/pptx.png", Extension = ".potx" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/pptx.png", Extension = ".potm" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/ppt.png", Extension = ".pot" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/pptx.png", Extension = ".ppsx" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/pptx.png", Extension = ".ppsm" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/ppt.png", Extension = ".pps" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/html.png", Extension = ".mhtml" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/html.png", Extension = ".htm" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/img.png", Extension = ".gif" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/img.png", Extension = ".jpg" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/img.png", Extension = ".tif" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/img.png", Extension = ".bmp" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/xps.png", Extension = ".wmf" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/xps.png", Extension = ".emf" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/odp.png", Extension = ".odp" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/html.png", Extension = ".chtml" });
            lstFileIcons.Add(new FileIcons { Icon = "/Assets/file_formats/html.png", Extension = ".shtml" });
        }

        private EmailDetail StringToEmail(string email)
        {
            // Input without '@' leaves a one-element array, so parts[1] throws
            // IndexOutOfRangeException; with two '@' signs Domain is only the middle part.
            var parts = email.Split('@');
            string zip_entry = "";
            if (!string.IsNullOrEmpty(ZipEntry))
            {
                // Items found inside an archive then show as "archive.zip » entry".
                zip_entry = " » " + ZipEntry;
            }
            return new EmailDetail
            {
                SrNo = ctrSno++,
                EmailId = email,
                SourceFile = Path.GetFileName(CurrentFilePath) + zip_entry,
                SourcePath = CurrentFilePath,
                Domain = parts[1].ToLower(),
                User = parts[0].ToLower()
            };
        }

        /// <summary>
        /// Same as StringToEmail, except Domain and User stay empty because a phone number has no
        /// '@' to split.
        /// </summary>
        private EmailDetail StringToPhone(string phone)
        {
            string zip_entry = "";
            if (!string.IsNullOrEmpty(ZipEntry))
            {
                zip_entry = " » " + ZipEntry;
            }
            return new EmailDetail
            {
                SrNo = ctrSno++,
                EmailId = phone,
                SourceFile = Path.GetFileName(CurrentFilePath) + zip_entry,
                SourcePath = CurrentFilePath,
                Domain = "",
                User = ""
            };
        }

        /// <summary>
        /// ExcelDataReader returns one DataTable per worksheet; GetDataFromXlsWithoutExcel joins
        /// each table's rows.
        /// </summary>
        private DataTableCollection getSheets(IExcelDataReader reader)
        {
            reader.AsDataSet(new ExcelDataSetConfiguration()
            {
                ConfigureDataTable = (_) => new ExcelDataTableConfiguration()
                {
                    UseHeaderRow = false
                }
            }
              );
            var result = reader.AsDataSet();
            return result.Tables;
        }

        /// <summary>
        /// Sets the progress window's title and text on the UI thread and picks where progress
        /// shows: the window when a pause or stop is pending or the user asked for it, otherwise
        /// the inline bar in the main window. During a pause or stop the window's own bar is
        /// hidden, and OpenProgButton replaces that bar with btnProg.
        /// </summary>
        private void UpdateProgress(string fileName, string title, bool OpenProgButton = false)
        {
            // Invoke blocks the caller until the UI thread has run this, so pool threads can call
            // the method and see its effects at once.
            this.Dispatcher.Invoke(() =>
            {
                proDialog.Title = title;
                proDialog.lblProStatus.Text = fileName;
                proDialog.pbStatus.Visibility = Visibility.Visible;
                if (TaskCancellingOrPausing || OpenProDialog)
                {
                    if (TaskCancellingOrPausing)
                    {
                        proDialog.pbStatus.Visibility = Visibility.Hidden;
                    }
                    proDialog.Visibility = Visibility.Visible;
                    pbCalculationProgress.Visibility = Visibility.Collapsed;
                }
                else
                {
                    proDialog.Visibility = Visibility.Hidden;
                    pbCalculationProgress.Visibility = Visibility.Visible;
                }
                if (OpenProgButton)
                {
                    proDialog.btnProg.Visibility = Visibility.Visible;
                    proDialog.pbStatus.Visibility = Visibility.Collapsed;
                }
            });
        }

        /// <summary>
        /// Closes the dialog and puts a new, hidden one in proDialog, since WPF cannot show a
        /// closed window again and later saves show proDialog.
        /// </summary>
        private void HideProgressBar()
        {
            this.Dispatcher.Invoke(() =>
            {
                Stop_Watch.Stop();
                proDialog.Close();
                proDialog = new ProgressDialog { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                pbCalculationProgress.Visibility = Visibility.Collapsed;
            });
        }

        /// <summary>
        /// Sets up the run state and a new progress dialog. The dialog is recreated every time
        /// because the old one may have been closed, and WPF cannot show a closed window again.
        /// The stopwatch restarts from zero and the timer ticks once a second.
        /// </summary>
        private void ShowProgressBar()
        {
            this.Dispatcher.Invoke(() =>
            {
                IsProcessing = true;
                TaskCancellingOrPausing = false;
                stopProcess = false;
                Stop_Watch.Restart();
                timer?.Stop();
                timer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 1) };
                timer.Tick += Timer_Tick;
                timer.Start();
                Stop_Watch.Start();

                proDialog = new ProgressDialog();
                proDialog.Owner = this;
                proDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                proDialog.Title = "Processing...";
                proDialog.Show();
            });
        }

        /// <summary>
        /// Refreshes the bound view on the UI thread; FileView must already be set, which happens
        /// once files are listed or a run starts.
        /// </summary>
        private void RefreshFileView()
        {
            this.Dispatcher.Invoke(() =>
            {
                FileView.Refresh();
            });
        }

        /// <summary>
        /// Called by the DispatcherTimer once a second; it shows the stopwatch and the managed
        /// memory in use.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // GetTotalMemory(true) forces a collection before measuring; 5,242,880 bytes shows as
            // "5.00 MB".
            string mem = string.Format("{0:0.00} MB", GC.GetTotalMemory(true) / 1024.0 / 1024.0);
            this.Dispatcher.Invoke(() =>
            {
                var ts = Stop_Watch.Elapsed;
                // Elapsed time of 1 h 2 min 3 s shows as "01:02:03"; whole days are not shown, so
                // hours roll back after 23.
                string s = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
                lblProcessTime.Content = s + ", Memory Usage : " + mem;
            });
        }

        /// <summary>
        /// Accepts a pattern only when it is not blank, is not the placeholder prompt, and
        /// compiles: matching it against an empty string makes Regex parse it, and bad syntax such
        /// as the unclosed group "([a-z]" throws ArgumentException, which gives false.
        /// </summary>
        static bool IsValidRegexPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
            {
                return false;
            }
            if (pattern.Equals("Select 'Custom (User Defined RegEx)' from above dropdown list to enter your own regex to fetch data.."))
            {
                return false;
            }
            try
            {
                Regex.Match("", pattern);
            }
            catch (ArgumentException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closes every open window titled "Processing...", such as one left over from an earlier
        /// run, before ShowProgressBar opens a new one; errors while closing are swallowed.
        /// </summary>
        private void CloseProgressWindows()
        {
            try
            {
                foreach (Window win in Application.Current.Windows)
                {
                    if (win.Title.Equals("Processing..."))
                    {
                        win.Close();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Prepares a counting run: saves the pricing choices, closes old progress windows, opens a
        /// new one, locks controls, resets counters and row statuses, and reads the passwords for
        /// protected files.
        /// </summary>
        private void StartProgress()
        {
            // Requires a value in the rate box, because Value.Value on an empty nullable throws
            // InvalidOperationException before any setting is saved.
            Properties.Settings.Default.DefaultUnit = cmbDefaultUnit.Text;
            Properties.Settings.Default.UnitRate = txtUnitRate.Value.Value;
            Properties.Settings.Default.CurrencySymbol = cmbSymbol.Text;
            Properties.Settings.Default.Save();

            lblAmountCaption.Content = "Total Amount : " + cmbSymbol.Text;

            CloseProgressWindows();

            ShowProgressBar();
            passcodes.Clear();
            grpFiles.IsEnabled = false;
            grpSave.IsEnabled = false;
            btnStop.IsEnabled = true;
            ctrAll = 0;
            ctrSno = 1;
            stopProcess = false;

            foreach (var item in FileList)
            {
                // Rows whose status is exactly "Status" keep it; every other row goes back to "-"
                // so results from an earlier run are cleared.
                if (!item.Status.Equals("Status"))
                {
                    item.Status = "-";
                }
            }
            // Fetched again because FileList may have been replaced by a new List since it was
            // last bound.
            FileView = CollectionViewSource.GetDefaultView(FileList);
            FileView.Refresh();
            this.BtnStartOffStopOn();
            try
            {
                // The placeholder text and a blank box both leave passcodes empty, which the Word
                // and Excel readers take as "no password given".
                if (txtPasscodes.Text.Equals("Ex : pass1,pass2"))
                {
                    return;
                }
                if (txtPasscodes.Text.Trim().Length == 0)
                {
                    return;
                }
                // Pieces are not trimmed: "pass1, pass2" gives "pass1" and " pass2" with a leading
                // space, and ",," gives empty strings that are tried as passwords too.
                string[] codes = txtPasscodes.Text.Split(',');
                foreach (string code in codes)
                {
                    passcodes.Add(code);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Finds the ScrollViewer inside the list's template and scrolls to the last row; if none
        /// is found the cast gives null and the call throws NullReferenceException, which the
        /// caller in FetchFilesFromDirectory catches.
        /// </summary>
        private void ScrollToEnd(ListView _ListView)
        {
            (GetDescendantByType(_ListView, typeof(ScrollViewer)) as ScrollViewer).ScrollToEnd();
        }

        /// <summary>
        /// Depth-first search of the visual tree for the first element whose runtime type is
        /// exactly type; subclasses do not match. ApplyTemplate runs on each framework element so
        /// its templated children exist before they are counted. Returns null when nothing matches.
        /// </summary>
        public Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null)
            {
                return null;
            }
            if (element.GetType() == type)
            {
                return element;
            }
            Visual foundElement = null;
            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
                foundElement = GetDescendantByType(visual, type);
                if (foundElement != null)
                {
                    break;
                }
            }
            return foundElement;
        }

        /// <summary>
        /// Restores the controls and closes the progress dialog. It then closes every other window
        /// but the new proDialog, including an open summary, before opening a new FileStatsDialog.
        /// </summary>
        private void EndProgress()
        {
            BtnStartOnStopOff();
            HideProgressBar();
            grpFiles.IsEnabled = true;
            grpSave.IsEnabled = true;
            btnStop.IsEnabled = false;
            updateAmount.IsEnabled = true;
            foreach (Window win in Application.Current.Windows)
            {
                if (win != this && win != proDialog)
                {
                    win.Close();
                }
            }

            // Shown non-modally, so DataExtractor's end code goes on to put the completion message
            // in proDialog right after.
            var win2 = new FileStatsDialog()
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            win2.Show();
        }

        /// <summary>
        /// Locks every control that could change the list or settings during a run and leaves only
        /// Stop and Pause active; IsHitTestVisible false blocks clicks on the file list without
        /// greying it out.
        /// </summary>
        private void BtnStartOffStopOn()
        {
            this.Dispatcher.Invoke(() =>
            {
                btnStop.IsEnabled = true;
                btnPauseResume.IsEnabled = true;
                btnPauseResume.Label = "Pause";
                btnStart.IsEnabled = false;
                mnuStart.IsEnabled = false;
                mnuAddFiles.IsEnabled = false;
                mnuSettings.IsEnabled = false;
                mainTopMenu.IsEnabled = false;
                rbnSettings.IsEnabled = false;
                BtnFilterTiny.IsEnabled = false;
                // Width 0 hides the filter strip; BtnStartOnStopOff sets it back to 30.
                panelFilter.Width = 0;
                grpExtract.IsEnabled = false;

                grpSave.IsEnabled = false;
                grpFiles.IsEnabled = false;
                grpPassword.IsEnabled = false;

                lstFileList.IsHitTestVisible = false;
            });
        }

        /// <summary>
        /// Undoes BtnStartOffStopOn on the UI thread and lets the file list take clicks again.
        /// </summary>
        private void BtnStartOnStopOff()
        {
            this.Dispatcher.Invoke(() =>
            {
                lstFileList.IsHitTestVisible = true;
                btnStop.IsEnabled = false;
                btnPauseResume.IsEnabled = false;
                // Clearing both brushes removes the red paused look that btnPauseResume_Click
                // sets.
                btnPauseResume.BorderBrush = null;
                btnPauseResume.Background = null;
                mnuAddFiles.IsEnabled = true;
                btnStart.IsEnabled = true;
                mnuStart.IsEnabled = true;
                mnuSettings.IsEnabled = true;
                mainTopMenu.IsEnabled = true;
                rbnSettings.IsEnabled = true;
                BtnFilterTiny.IsEnabled = true;
                panelFilter.Width = 30;
                grpExtract.IsEnabled = true;

                grpSave.IsEnabled = true;
                grpFiles.IsEnabled = true;
                grpPassword.IsEnabled = true;
            });
        }

        private void BtnStart_Click(object sender, RoutedEventArgs e)
        {
            if (lstFileList.Items.Count.Equals(0))
            {
                // With an empty list the user is asked to add files; a yes raises Add Files' Click
                // as if the button were pressed, and no run starts in either case.
                var win = Fun.Alert("Add Files ...", "Please add file(s) first and start searching..." + Environment.NewLine + "Do you want to add file(s)?", "YES");
                if (win.ShowDialog().Value)
                {
                    this.btnAddFiles.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
                }
                return;
            }
            this.StartProgress();


            int ctr = FileList.Count;
            // Both bars use the file count as their maximum, one step per file.
            pbCalculationProgress.Maximum = ctr;
            proDialog.pbStatus.Maximum = ctr;
            // A new token source per run, so a cancel from the previous run does not carry over.
            cts = new PauseOrCancelTokenSource();
            IsProcessing = true;
            MainWindow.OpenProDialog = false;

            DataExtractor(FileList, cts.Token);
        }

        /// <summary>
        /// Processes the files one after another on a pool thread. Each file is awaited before the
        /// next because the readers share fields such as EmailsFetched, TextHolder and
        /// CurrentFilePath, as well as fixed temp file names. stopProcess is checked between files.
        /// Whether the loop finishes or is stopped, the UI is restored on the dispatcher and the
        /// summary opens.
        /// </summary>
        async void DataExtractor(List<FileDetail> SearchListCollection, PauseOrCancelToken ct)
        {
            try
            {
                await Task.Run(async () =>
                {
                    foreach (var item in SearchListCollection)
                    {
                        // Checked before each file; after a stop the current file ends at its own
                        // next check and the rest are skipped.
                        if (stopProcess) break;
                        await SendAndUpdateAsyncFiles(item, cts.Token);
                    }
                    // Runs on the UI thread once the loop ends, whether it finished or was
                    // stopped.
                    this.Dispatcher.Invoke(() =>
                    {
                        IsProcessing = false;
                        btnFilterMenu.IsEnabled = true;
                        btnClearFiles.IsEnabled = true;
                        this.EndProgress();
                        proDialog.pbStatus.Visibility = Visibility.Collapsed;
                        proDialog.Title = "Task Completed";
                        proDialog.lblProStatus.Text = "Word counting task completed.";
                        proDialog.Visibility = Visibility.Visible;
                        cts = null;
                        // Leaves the completion message up for a while: 100 sleeps of 0 to 49 ms
                        // each, with a draw under 10 drawn once more, about 2.9 s on average and
                        // at most 4.9 s, then hides the window.
                        Task.Factory.StartNew(() =>
                        {
                            for (int i = 1; i <= 100; i++)
                            {
                                Random rnd = new Random();
                                int delay = rnd.Next(0, 50);
                                if (delay < 10)
                                {
                                    delay = rnd.Next(0, 50);
                                }
                                System.Threading.Thread.Sleep(delay);
                            }
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                proDialog.Visibility = Visibility.Hidden;
                            }));
                        });
                    });
                }).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts the read of every file at once and waits for all of them, unlike DataExtractor's
        /// loop, which awaits each file before the next.
        /// </summary>
        private async Task AccessTheSenderAsync(PauseOrCancelToken ct, List<FileDetail> files)
        {
            await Task.WhenAll(files.Select(fd => SendAndUpdateAsyncFiles(fd, ct)).ToList());
        }

        private async Task SendAndUpdateAsyncFiles(FileDetail fd, PauseOrCancelToken ct)
        {
            await this.ReadFileContent(fd, ct);
        }

        /// <summary>
        /// Splits only on space, CR and LF and drops empty pieces: "one  two\r\nthree" gives 3,
        /// while a tab does not separate, so "a\tb" counts as 1.
        /// </summary>
        int CountWords(string input)
        {
            return input.Split(new char[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }


        /// <summary>
        /// Counts non-empty lines: "a\r\n\r\nb" splits into "a" and "b", so 2; blank lines are
        /// dropped.
        /// </summary>
        int CountLines(string input)
        {
            return input.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }

        /// <summary>
        /// Fixed-width line count: length divided by chars, rounded up. With 25 characters and
        /// chars 10 the result is ceil(2.5) = 3; empty text gives 0.
        /// </summary>
        double CountLinesWithChars(string input, int chars)
        {
            return Math.Ceiling(input.Length / (double)chars);
        }

        int CountCharacters(string input)
        {
            return input.Length;
        }

        /// <summary>
        /// Removes only the space character; tabs and line breaks still count, so "a b\r\n" gives
        /// 4.
        /// </summary>
        int CountCharactersWithoutSpaces(string input)
        {
            return input.Replace(" ", "").Length;
        }

        /// <summary>
        /// Same rounding with the page size: 3,601 characters at 1,800 per page gives 3 pages.
        /// </summary>
        double CountPages(string input, int chars)
        {
            return Math.Ceiling(input.Length / (double)chars);
        }

        /// <summary>
        /// Reads one file and routes it by the end of its path: Word formats to the word reader
        /// with Word automation as fallback, Excel formats to ExcelDataReader with Excel automation
        /// as fallback, then PDF, ZIP, and plain text for anything else. Each reader ends in
        /// UpdateList; any exception not handled below becomes an "Error : message" status.
        /// EndsWith is case-sensitive, so "REPORT.DOCX" goes to the plain text reader.
        /// </summary>
        private async Task ReadFileContent(FileDetail fd, PauseOrCancelToken ct)
        {
            try
            {
                EmailsFetched.Clear();
                string text = "";
                ZipEntry = null;
                // Marks the row as counting first; the placeholder text "0" gives the row counts
                // of 1 until the real text replaces them.
                await this.UpdateList("Counting...", "0", fd, ct, EmailsFetched);
                string filePath = fd.FilePath;
                CurrentFilePath = filePath;

                if (filePath.EndsWith(".doc") || filePath.EndsWith(".docx") || filePath.EndsWith(".docm") || filePath.EndsWith(".dot") || filePath.EndsWith(".dotx") || filePath.EndsWith(".dotm"))
                {
                    try
                    {
                        var extractor = new Code7248.word_reader.TextExtractor(filePath);
                        text = extractor.ExtractText();
                        await this.UpdateList("Completed.", text, fd, ct);

                    }
                    catch (Exception ex)
                    {
                        string msg = ex.Message;
                        // This exact message sends the file to Word automation without a password.
                        if (msg.Equals("The cloud file provider is not running."))
                        {
                            await GetDataFromDocWithWord(filePath, fd, ct, false);
                        }
                        else if (msg.Equals("Cannot find central directory"))
                        {
                            // The "Cannot find central directory" message is handled as a
                            // protected file: with no passwords the row gets an error asking for
                            // one, otherwise Word tries each password.
                            if (passcodes.Count == 0)
                            {
                                text = "Error: File is password protected. Just provide password to process this file.";
                                EmailsFetched.Clear();
                                await this.UpdateList(text, "", fd, ct, EmailsFetched);
                                return;
                            }
                            await GetDataFromDocWithWord(filePath, fd, ct, true);
                        }
                        else
                        {
                            // Any other error goes to the outer catch, which records it as the
                            // row's status.
                            throw;
                        }
                    }
                    return;
                }
                else if (filePath.EndsWith(".xlsx") || filePath.EndsWith(".xls") || filePath.EndsWith(".xlsb") || filePath.EndsWith(".xltx") || filePath.EndsWith(".xlt") || filePath.EndsWith(".xlsm"))
                {
                    try
                    {
                        await this.GetDataFromXlsWithoutExcel(filePath, fd, ct);
                    }
                    catch (Exception ex)
                    {
                        string msg = ex.Message;
                        // A file ExcelDataReader rejects by signature is opened through Excel
                        // automation without a password.
                        if (msg.Contains("Invalid file signature"))
                        {
                            await GetDataFromXlsWithExcel(filePath, fd, ct, false);
                        }
                        else if (msg.Equals("Invalid password."))
                        {
                            // "Invalid password." leads here: with no passwords the row gets an
                            // error asking for one, otherwise Excel tries each password in turn.
                            if (passcodes.Count == 0)
                            {
                                text = "Error: File is password protected. Just provide password to process this file.";
                                EmailsFetched.Clear();
                                await this.UpdateList(text, "", fd, ct, EmailsFetched);
                                return;
                            }
                            await GetDataFromXlsWithExcel(filePath, fd, ct, true);
                        }
                        else
                        {
                            throw;
                        }
                    }
                    return;
                }
                else if (filePath.EndsWith(".pdf"))
                {
                    await this.GetDataFromPDF(filePath, fd, ct);
                }
                else if (filePath.EndsWith(".zip"))
                {
                    await this.GetDataFromZipFiles(filePath, fd, ct);
                }
                else
                {
                    await this.GetDataFromAllFile(filePath, fd, ct);
                }
            }
            catch (Exception ex)
            {
                string text = "Error : " + ex.Message;
                EmailsFetched.Clear();
                await this.UpdateList(text, "", fd, ct, EmailsFetched);
            }
        }

        /// <summary>
        /// Treats every entry, whatever its type, as text: each is read through a StreamReader and
        /// all texts are joined with spaces into one string counted as the archive's total. Pause
        /// and cancel are checked before each entry, and a stop keeps the entries read so far.
        /// ZipEntry is not set here, so the source name is the archive alone.
        /// </summary>
        private async Task GetDataFromZipFiles(string filepath, FileDetail fd, PauseOrCancelToken ct)
        {

            using (ZipArchive archive = ZipFile.OpenRead(filepath))
            {
                var entries = archive.Entries;
                TextHolder.Clear();
                foreach (var entry in entries)
                {
                    await ct.PauseIfRequested();
                    ct.CancelIfRequested();
                    if (stopProcess) break;
                    using (var stream = entry.Open())
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            TextHolder.Add(reader.ReadToEnd());
                        }
                    }
                }
                EmailsFetched.Clear();
                await this.UpdateList("Completed.", string.Join(" ", TextHolder), fd, ct, EmailsFetched);

            }

        }

        /// <summary>
        /// Fallback for workbooks ExcelDataReader cannot open: Excel opens the file read-only, with
        /// each password in turn if asked, saves an unprotected .xlsx copy in AutoSaveDirTxt, and
        /// that copy is read with GetDataFromXlsWithoutExcel and then deleted. Failures set "Error
        /// : ..." as the row's status and skip the read.
        /// </summary>
        public async Task GetDataFromXlsWithExcel(string filepath, FileDetail fd, PauseOrCancelToken ct, bool openwithpasscode)
        {

            string filenewpath = AutoSaveDirTxt + "\\data_temp_storage.xlsx";
            object misValue = System.Reflection.Missing.Value;
            Excel.Workbook workbook = null;
            string msg = "";
            Excel.Application app = new Excel.Application();
            // Stops Excel from showing prompts in this hidden instance; it is turned back on in
            // finally before Quit.
            app.DisplayAlerts = false;
            try
            {
                // A leftover copy from an earlier file is removed so the File.Exists check below
                // only finds this file's copy; a failed delete is ignored.
                if (File.Exists(filenewpath))
                {
                    File.Delete(filenewpath);
                }
            }
            catch { }

            try
            {
                if (openwithpasscode)
                {
                    foreach (var pcode in passcodes)
                    {
                        try
                        {
                            // The third argument true opens read-only and the fifth is the
                            // password; a wrong password throws, its message is kept, and the next
                            // password is tried until one opens the workbook.
                            workbook = app.Workbooks.Open(filepath, System.Type.Missing, true, System.Type.Missing, pcode, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                        }
                        catch (Exception ex)
                        {
                            msg = ex.Message;
                        }
                        if (workbook != null)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    workbook = app.Workbooks.Open(filepath, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                }

                if (workbook != null)
                {
                    // Clearing Password before SaveAs makes the copy open without one, so
                    // ExcelDataReader can read it.
                    workbook.Password = "";
                    workbook.SaveAs(filenewpath, Excel.XlFileFormat.xlOpenXMLWorkbook, "", "", false, false, Excel.XlSaveAsAccessMode.xlNoChange, misValue, misValue, misValue, misValue, misValue);
                }
                else
                {
                    EmailsFetched.Clear();
                    msg = "Error : " + msg;
                    await this.UpdateList(msg, "", fd, ct, EmailsFetched);
                }
            }
            catch (Exception ex)
            {
                msg = "Error : " + ex.Message;
                EmailsFetched.Clear();
                await this.UpdateList(msg, "", fd, ct, EmailsFetched);

            }
            finally
            {
                // Runs on every path: closes the workbook, quits Excel, then collects and waits
                // for finalizers so the COM objects are released and the Excel process can end.
                if (workbook != null)
                {
                    workbook.Close();
                    workbook = null;
                }

                app.DisplayAlerts = true;
                app.Quit();
                app = null;

                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            // An error status was already written above, so the read is skipped.
            if (msg.Contains("Error"))
            {
                return;
            }

            // The copy exists only when SaveAs succeeded.
            if (File.Exists(filenewpath))
            {
                await this.GetDataFromXlsWithoutExcel(filenewpath, fd, ct);
                try
                {
                    if (File.Exists(filenewpath))
                    {
                        File.Delete(filenewpath);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Reads every sheet and row in order, joins each row's cells with spaces and skips rows
        /// that are blank after trimming; the rows are then joined into one text for UpdateList.
        /// Empty cells become empty strings, so cells "a", empty, 3 give "a  3". A stop keeps the
        /// rows read so far.
        /// </summary>
        private async Task GetDataFromXlsWithoutExcel(string filePath, FileDetail fd, PauseOrCancelToken ct)
        {
            // This overload opens with FileShare.None, so a workbook another program holds open
            // fails here and the error becomes the row's status.
            using (var stream = File.Open(filePath, FileMode.Open, FileAccess.Read))
            {
                using (var reader = ExcelReaderFactory.CreateReader(stream))
                {
                    var workSheets = getSheets(reader);

                    // TextHolder is an instance field used here as the row buffer, cleared for
                    // each file.
                    TextHolder.Clear();
                    foreach (DataTable table in workSheets)
                    {
                        // Checked per sheet and again per row, so a stop takes effect at the next
                        // row.
                        if (stopProcess) break;
                        foreach (DataRow row in table.Rows)
                        {
                            await ct.PauseIfRequested();
                            ct.CancelIfRequested();
                            if (stopProcess) break;
                            string rowText = string.Join(" ", row.ItemArray);
                            if (rowText.Trim().Equals(""))
                            {
                                continue;
                            }
                            TextHolder.Add(rowText);
                        }
                    }
                    string text = string.Join(" ", TextHolder);
                    await this.UpdateList("Completed.", text, fd, ct);
                }
            }
        }

        /// <summary>
        /// Opens the PDF with PdfPig, which receives every password from txtPasscodes, and appends
        /// each page's text in page order.
        /// </summary>
        private async Task GetDataFromPDF(string filePath, FileDetail fd, PauseOrCancelToken ct)
        {
            ParsingOptions po = new ParsingOptions()
            {
                Passwords = passcodes
            };
            using (PdfDocument document = PdfDocument.Open(filePath, po))
            {
                // The text starts as one space, so a PDF with no text counts 0 words and 0
                // characters without spaces but 1 character, and 1 line and 1 page with positive
                // line and page sizes.
                string text = " ";
                foreach (UglyToad.PdfPig.Content.Page page in document.GetPages())
                {
                    await ct.PauseIfRequested();
                    ct.CancelIfRequested();
                    if (stopProcess) break;
                    text += page.Text;
                }
                await this.UpdateList("Completed.", text, fd, ct);
            }
        }

        /// <summary>
        /// Reads any other file as text in one call; File.ReadAllText picks the encoding from a
        /// byte order mark and otherwise decodes as UTF-8, so a binary file is counted from
        /// whatever characters that decoding gives.
        /// </summary>
        private async Task GetDataFromAllFile(string filePath, FileDetail fd, PauseOrCancelToken ct)
        {
            string text = File.ReadAllText(filePath);
            await this.UpdateList("Completed.", text, fd, ct);
        }


        /// <summary>
        /// Fallback for Word files the word reader cannot read: Word opens the file read-only,
        /// tries each password when asked, saves it as plain text in AutoSaveDirTxt, and that text
        /// is counted through GetDataFromAllFile and then deleted.
        /// </summary>
        public async Task GetDataFromDocWithWord(string filepath, FileDetail fd, PauseOrCancelToken ct, bool openwithpasscode)
        {

            string filenewpath = AutoSaveDirTxt + "\\dorvivan_email_temp_ms.txt";
            object misValue = System.Reflection.Missing.Value;
            Word.Document doc = null;
            string msg = "";
            Word.Application app = new Word.Application();
            try
            {
                if (File.Exists(filenewpath))
                {
                    File.Delete(filenewpath);
                }
            }
            catch { }

            try
            {
                if (openwithpasscode)
                {
                    foreach (var pcode in passcodes)
                    {
                        try
                        {
                            // Arguments: no conversion prompt, read-only, not added to recent
                            // files, then the password to try.
                            doc = app.Documents.Open(filepath, false, true, false, pcode);
                        }
                        catch (Exception ex)
                        {
                            msg = ex.Message;
                        }
                        if (doc != null)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    doc = app.Documents.Open(filepath, false, true);
                }

                if (doc != null)
                {
                    // wdFormatDOSText writes plain text only, so formatting and images are not in
                    // the file that gets counted.
                    doc.SaveAs(filenewpath, Word.WdSaveFormat.wdFormatDOSText);
                }
                else
                {
                    EmailsFetched.Clear();
                    msg = "Error : " + msg;
                    await this.UpdateList(msg, "", fd, ct, EmailsFetched);
                }
            }
            catch (Exception ex)
            {
                msg = "Error : " + ex.Message;
                EmailsFetched.Clear();
                await this.UpdateList(msg, "", fd, ct, EmailsFetched);
            }
            finally
            {
                // Closes the document without saving and releases its COM reference, then quits
                // Word without saving and collects so the Word process is not left running.
                if (doc != null)
                {
                    doc.Close(ref misValue, ref misValue, ref misValue);
                    Marshal.ReleaseComObject(doc);
                    doc = null;
                }
                app.Quit(false, Type.Missing, Type.Missing);
                app = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            if (msg.Contains("Error"))
            {
                return;
            }
            if (File.Exists(filenewpath))
            {
                await this.GetDataFromAllFile(filenewpath, fd, ct);
                try
                {
                    if (File.Exists(filenewpath))
                    {
                        File.Delete(filenewpath);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Prices one file by the saved unit: "Word" uses Count, "Page" PageCount, "Line"
        /// LineCount, "Chars" the count with spaces (CharsCount) and "Chars without Spaces"
        /// CharCount. For 1,200 words at rate 0.05 the amount is 60. Any other unit text gives 0.
        /// </summary>
        private double CalculateAmount(FileDetail fd)
        {
            double amount = 0;
            string sel = Properties.Settings.Default.DefaultUnit;
            double rate = Properties.Settings.Default.UnitRate;
            if (sel == "Word")
            {
                amount = fd.Count * rate;
            }
            else if (sel == "Page")
            {
                amount = fd.PageCount * rate;
            }
            else if (sel == "Line")
            {
                amount = fd.LineCount * rate;
            }
            else if (sel == "Chars")
            {
                amount = fd.CharsCount * rate;
            }
            else if (sel == "Chars without Spaces")
            {
                amount = fd.CharCount * rate;
            }
            return amount;
        }

        /// <summary>
        /// Saves unit, rate and symbol, reprices every file off the UI thread, then on the UI
        /// thread rebinds the list, refreshes the totals and reopens the summary window.
        /// </summary>
        private async void updateAmount_Click(object sender, RoutedEventArgs e)
        {
            if (FileList.Count < 1)
            {
                return;
            }
            Properties.Settings.Default.DefaultUnit = cmbDefaultUnit.Text;
            Properties.Settings.Default.UnitRate = txtUnitRate.Value.Value;
            Properties.Settings.Default.CurrencySymbol = cmbSymbol.Text;
            Properties.Settings.Default.Save();
            await Task.Run(async () =>
            {
                foreach (FileDetail item in FileList)
                {
                    item.Amount = CalculateAmount(item);
                }
                // Invoke returns the async lambda's Task, and awaiting it waits for the whole
                // body, including the 50 ms delay.
                await this.Dispatcher.Invoke(async () =>
                {
                    this.lstFileList.ItemsSource = FileList;
                    FileView = CollectionViewSource.GetDefaultView(FileView);
                    FileView.Refresh();
                    await Task.Delay(50);
                    // N0 rounds to whole numbers with group separators: 1234.6 shows as "1,235"
                    // under an English culture.
                    lblTotalAmount.Content = FileList.Sum(A => A.Amount).ToString("N0");
                    lblTotalWords.Content = FileList.Sum(A => A.Count).ToString("N0");
                    lblTotalLines.Content = FileList.Sum(A => A.LineCount).ToString("N0");
                    lblTotalPages.Content = FileList.Sum(A => A.PageCount).ToString("N0");
                    lblTotalChar.Content = FileList.Sum(A => A.CharCount).ToString("N0");
                    lblTotalChars.Content = FileList.Sum(A => A.CharsCount).ToString("N0");



                    // Closes every window but this one and proDialog so only the new summary is
                    // open.
                    foreach (Window win in Application.Current.Windows)
                    {
                        if (win != this && win != proDialog)
                        {
                            win.Close();
                        }
                    }
                    var win2 = new FileStatsDialog()
                    {
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    };
                    win2.Show();
                });
            }).ConfigureAwait(false);
        }

        #region ListItems
        /// <summary>
        /// Sets a row's counts, amount and status from text on the UI thread, selects and scrolls
        /// to it, then updates progress and totals. Every reader here reports its results and its
        /// errors through this method.
        /// </summary>
        private async Task UpdateList(string currentStatus, string text, FileDetail fd, PauseOrCancelToken ct, List<string> lstItems = null)
        {
            await this.Dispatcher.Invoke(async () =>
            {
                fd.CharCount = CountCharactersWithoutSpaces(text);
                fd.Count = CountWords(text);
                // Text made only of line breaks, such as "\r\n", has no words but 2 characters
                // without spaces, so Count is raised to 1.
                if (fd.Count == 0 && fd.CharCount > 0)
                {
                    fd.Count = 1;
                }
                // Line and page counts come from the text length and the CustomLine and CustomPage
                // sizes, not from real line breaks.
                fd.LineCount = (int)CountLinesWithChars(text, Properties.Settings.Default.CustomLine);
                if (fd.LineCount == 0 && fd.CharCount > 0)
                {
                    fd.LineCount = 1;
                }

                fd.PageCount = (int)CountPages(text, Properties.Settings.Default.CustomPage);
                fd.CharsCount = CountCharacters(text);
                fd.Amount = CalculateAmount(fd);
                fd.Status = currentStatus;
                lstFileList.SelectedItem = fd;
                lstFileList.ItemsSource = FileList;
                FileView = CollectionViewSource.GetDefaultView(FileView);
                FileView.Refresh();
                lstFileList.ScrollIntoView(fd);

                // During a pause or stop the row is updated but the progress window and totals are
                // left alone.
                if (TaskCancellingOrPausing) return;
                if (OpenProDialog)
                {
                    proDialog.Visibility = Visibility.Visible;
                    proDialog.pbStatus.Visibility = Visibility.Visible;
                    pbCalculationProgress.Visibility = Visibility.Collapsed;
                }
                else
                {
                    proDialog.Visibility = Visibility.Hidden;
                    pbCalculationProgress.Visibility = Visibility.Visible;
                }

                // Gives the dispatcher 50 ms before the processed count and totals are recomputed.
                await Task.Delay(50);
                // Processed means status exactly "Completed." or containing "Error"; with 10 files
                // of which 3 completed and 1 failed, the label shows "4 of 10".
                int ctr = FileList.Count(F => F.Status.Equals("Completed.")) + FileList.Count(F => F.Status.Contains("Error"));
                proDialog.Title = "Processing...";
                proDialog.lblProStatus.Text = $"Status : {ctr} of {FileList.Count} files have been processed.";

                lblStatusInPb.Text = proDialog.lblProStatus.Text;
                lblTotalFiles.Content = ctr + " of " + FileList.Count;
                lblTotalAmount.Content = FileList.Sum(A => A.Amount).ToString("N0");
                lblTotalWords.Content = FileList.Sum(A => A.Count).ToString("N0");
                lblTotalLines.Content = FileList.Sum(A => A.LineCount).ToString("N0");
                lblTotalPages.Content = FileList.Sum(A => A.PageCount).ToString("N0");
                lblTotalChar.Content = FileList.Sum(A => A.CharCount).ToString("N0");
                lblTotalChars.Content = FileList.Sum(A => A.CharsCount).ToString("N0");
            });
        }

        /// <summary>
        /// The next progress update then shows the progress window instead of the inline bar.
        /// </summary>
        private void pbCalculationProgress_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.OpenProDialog = true;
        }

        /// <summary>
        /// Hidden reset: the check runs before the counter rises, so the fourth double-click closes
        /// every "Processing..." window and re-enables the controls; resetApp then restarts at 0
        /// and becomes 1, so later resets come on every third double-click.
        /// </summary>
        private void Status_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.resetApp > 2)
            {
                foreach (Window win in Application.Current.Windows)
                {
                    if (win.Title.Equals("Processing..."))
                    {
                        win.Close();
                    }
                }
                this.BtnStartOnStopOff();
                resetApp = 0;
            }
            resetApp++;
        }

        #endregion ListItems

        /// <summary>
        /// Command form of Add Files: presses the button unless a run is in progress.
        /// </summary>
        private void AddFiles_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsProcessing) return;
            btnAddFiles.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
        }

        /// <summary>
        /// Needs items in EmailList and a registered install, after which SaveCsvNow asks again and
        /// opens its save dialog.
        /// </summary>
        private void SaveCsv_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsProcessing) return;
            if (EmailList.Count.Equals(0))
            {
                Fun.Alert("Saving Result ...", "There is no record in DATA LIST to save.", "OK").ShowDialog();
                return;
            }

            if (!this.AuthenticateApp()) return;

            SaveCsvNow();
        }

        /// <summary>
        /// Asks first and shuts down only on yes.
        /// </summary>
        private void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsProcessing) return;
            var win = Fun.Alert("Exiting ...", "Do you want to exit app?", "YES");
            if (win.ShowDialog().Value)
            {
                Application.Current.Shutdown();
            }
        }

        private void RunApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsProcessing) return;
            btnStart.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
        }

        /// <summary>
        /// Ignored for fewer than 3 files or during a run.
        /// </summary>
        private void FiltersFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (FileList.Count < 3) return;
            if (IsProcessing) return;
            OpenFileFilterDialog();
        }

        private void FiltersData_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (EmailList.Count < 3) return;
            if (IsProcessing) return;
        }

        /// <summary>
        /// An empty SupportUrl setting is reset to its default before it is opened.
        /// </summary>
        private void Help_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsProcessing) return;
            if (string.IsNullOrEmpty(Properties.Settings.Default.SupportUrl))
            {
                Properties.Settings.Default.SupportUrl = Properties.Settings.Default.Properties["SupportUrl"].DefaultValue.ToString();
            }
            System.Diagnostics.Process.Start(Properties.Settings.Default.SupportUrl);
        }

        /// <summary>
        /// Toggles the ribbon between its first two tabs; any other selected tab switches back to
        /// the first.
        /// </summary>
        private void Settings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsProcessing) return;
            if (RibbonWinWFEE.SelectedIndex == 0)
            {
                RibbonWinWFEE.SelectedIndex = 1;
            }
            else
            {
                RibbonWinWFEE.SelectedIndex = 0;
            }
        }

        #region AddFiles

        /// <summary>
        /// Lets the user pick files, applies the overwrite and auto-start choices, and adds the
        /// paths through AddFilesManually with a new token source.
        /// </summary>
        private async void BtnAddFiles_Click(object sender, RoutedEventArgs e)
        {
            if (IsProcessing) return;
            var fileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = true,
                DefaultExt = "*.*",
                Filter = "All Files (*.*) |*.*|All Supported Files |*.xlsx;*.xls;*.pdf;*.doc;*.docx;*.rtf;*.xml;*.txt;*.ini;*.log;*.csv;*.sql;*.html;*.chtml;*.mht|PDF Files (*.pdf)|*.pdf|Word Files (97-2003)[*.doc]|*.doc|Word Files (2007 or later)[*.docx]|*.docx|Rich Text File (*.rtf)|*.rtf"
            };
            if (fileDialog.ShowDialog() == false)
            {
                // Cancelling the dialog adds nothing and clears the run flag.
                IsProcessing = false;
                return;
            }
            IsProcessing = true;
            this.stopProcess = false;
            this.auto_start = (bool)ChkAutoStart.IsChecked;
            this.overwrite_list = (bool)ChkOverwriteFileList.IsChecked;
            var paths = fileDialog.FileNames;
            if (paths.Length > 0 && overwrite_list)
            {
                FileList.Clear();
            }
            // When the last clear can still be undone, or the list is empty, the backup in
            // FilesHolder starts over so it matches the new list.
            if (btnClearFilesUndo.IsEnabled || FileList.Count.Equals(0))
            {
                FilesHolder.Clear();
                btnClearFilesUndo.IsEnabled = false;
            }
            cts = new PauseOrCancelTokenSource();
            try
            {
                // A cancel raised while listing is caught and ignored here.
                await AddFilesManually(paths, cts.Token);
            }
            catch (OperationCanceledException)
            {
            }
            // Brings the main window back to the front once the file dialog has closed.
            Application.Current.MainWindow.Activate();
        }

        /// <summary>
        /// Runs on a pool thread: shows progress, locks the controls, adds each new path as a row
        /// with status "-", then on the UI thread rebinds the list, rebuilds the extension filters,
        /// hides progress and starts counting when auto-start is on.
        /// </summary>
        private async Task AddFilesManually(string[] list, PauseOrCancelToken ct)
        {
            await Task.Run(async () =>
            {
                this.ShowProgressBar();
                this.BtnStartOffStopOn();
                foreach (string fn in list)
                {
                    await ct.PauseIfRequested();
                    ct.CancelIfRequested();
                    if (stopProcess) break;
                    // Paths already listed are skipped, as are Office owner files, whose names
                    // start with "~$".
                    if (!FileList.Any(item => item.FilePath.Equals(fn)) && !Path.GetFileName(fn).StartsWith("~$"))
                    {
                        FileDetail fd = new FileDetail();
                        try
                        {
                            // Numbered from the list size, so three files added to a list of 4 get
                            // "5", "6" and "7".
                            fd.SrNo = (FileList.Count() + 1).ToString();
                            fd.FileName = Path.GetFileName(fn);
                            fd.Status = "-";
                            fd.FilePath = fn;
                            fd.FileExtension = Path.GetExtension(fn).Replace(".", "");
                        }
                        catch (Exception ex)
                        {
                            // A path the Path methods reject still becomes a row, with its error
                            // as status.
                            fd.Status = "Error : " + ex.Message;
                        }
                        FileList.Add(fd);
                        FilesHolder.Add(fd);
                        fd = null;
                    }
                }
                this.Dispatcher.Invoke(() =>
                {
                    lblFileListCount.Text = FileList.Count().ToString();
                    lblTotalFiles.Content = FileList.Count().ToString();
                    lstFileList.ItemsSource = FileList;
                    FileView = CollectionViewSource.GetDefaultView(FileList);
                    FileView.Refresh();
                    RefreshFileFilters();
                    proDialog.lblProStatus.Text = "File listing is completed.";
                    proDialog.pbStatus.Visibility = Visibility.Hidden;
                    HideProgressBar();
                    BtnStartOnStopOff();
                    // Skipped lock files can leave the list empty; the run flag still has to clear.
                    IsProcessing = false;
                    // With an empty list nothing else is enabled and auto-start does not fire.
                    if (FileList.Count.Equals(0)) return;
                    btnClearFilesMenu.IsEnabled = true;
                    FileFilterApplied = false;
                    BtnFilterTiny.Visibility = Visibility.Visible;
                    panelFilter.Width = 30;
                    btnFilterMenu.IsEnabled = true;
                    IsProcessing = false;
                    stopProcess = false;
                    TaskCancellingOrPausing = false;
                    if (auto_start)
                    {
                        btnStart.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
                    }
                });
            });
        }

        /// <summary>
        /// Turns a path into a row numbered from ctrFolder, which FetchFilesFromDirectory sets to
        /// the list size plus one before each scan; the extension is kept without dots, so
        /// "report.pdf" gives "pdf".
        /// </summary>
        private FileDetail StringToFile(string filePath)
        {
            FileDetail fd = new FileDetail();
            try
            {
                fd.SrNo = (ctrFolder++).ToString();
                fd.FileName = Path.GetFileName(filePath);
                fd.Status = "-";
                fd.FilePath = filePath;
                fd.FileExtension = Path.GetExtension(filePath).Replace(".", "");
            }
            catch (Exception ex)
            {
                fd.Status = "Error : " + ex.Message;
            }
            return fd;
        }

        #endregion AddFiles

        #region AddFolder

        /// <summary>
        /// The clicked item's Name decides the scan: a name containing "Native" lists only the
        /// chosen folder, any other walks every subfolder.
        /// </summary>
        private void BtnAddFolder_Click(object sender, RoutedEventArgs e)
        {
            var btn = (RibbonMenuItem)sender;
            AddFilesFromFolder(btn.Name);
        }

        /// <summary>
        /// The main part of the split button always walks subfolders.
        /// </summary>
        private void BtnAddFolder_Split(object sender, RoutedEventArgs e)
        {
            AddFilesFromFolder("ALL");
        }

        private void MnuAddFolder_Click(object sender, RoutedEventArgs e)
        {
            MenuItem btn = sender as MenuItem;
            AddFilesFromFolder(btn.Name);
        }

        /// <summary>
        /// Lists the files of path itself, then walks each subfolder the same way, depth-first: for
        /// a folder with A and A\B, its own files come first, then A's, then B's. Pause, cancel and
        /// stop are checked before each subfolder.
        /// </summary>
        async Task GetAllFolder(string path, PauseOrCancelToken ct)
        {
            DirectoryInfo dir = new DirectoryInfo(path);
            await FetchFilesFromDirectory(SearchOption.TopDirectoryOnly, path, ct);
            var folders = dir.GetDirectories();
            foreach (var folder in folders)
            {
                await ct.PauseIfRequested();
                ct.CancelIfRequested();
                if (stopProcess) break;
                // Folders whose full path contains "$" are skipped, and a subfolder that throws,
                // for example when access is denied, is passed over.
                if (!folder.FullName.Contains("$"))
                {
                    try
                    {
                        await GetAllFolder(folder.FullName, ct);
                    }
                    catch
                    {
                    }
                }
            }
        }

        private async Task SendAndUpdateAsyncFolders(string filepath, PauseOrCancelToken ct)
        {
            await GetAllFolder(filepath, ct);
        }

        /// <summary>
        /// Picks a folder starting at TxtInitialDir, lists its files from the top folder only or
        /// recursively, then restores the controls, rebuilds the filters and starts counting when
        /// auto-start is on.
        /// </summary>
        private async void AddFilesFromFolder(string callerName)
        {
            IsProcessing = true;
            this.stopProcess = false;
            var dialog = new CommonOpenFileDialog { InitialDirectory = TxtInitialDir.Text, IsFolderPicker = true };
            if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                IsProcessing = false;
                return;
            }
            this.ShowProgressBar();
            this.BtnStartOffStopOn();
            try
            {
                this.auto_start = (bool)this.ChkAutoStart.IsChecked;
                this.auto_filter = (bool)this.ChkAutoFilterFiles.IsChecked;
                this.overwrite_list = (bool)this.ChkOverwriteFileList.IsChecked;
                if (btnClearFilesUndo.IsEnabled || FileList.Count.Equals(0))
                {
                    FilesHolder.Clear();
                    btnClearFilesUndo.IsEnabled = false;
                }
            }
            catch { }

            if (overwrite_list)
            {
                FileList.Clear();
            }
            cts = new PauseOrCancelTokenSource();
            // so is only passed on in the Native branch; the recursive branch visits each folder
            // with TopDirectoryOnly through GetAllFolder.
            SearchOption so = System.IO.SearchOption.AllDirectories;
            if (callerName.Contains("Native"))
            {
                so = System.IO.SearchOption.TopDirectoryOnly;
                await FetchFilesFromDirectory(so, dialog.FileName, cts.Token);
            }
            else
            {
                try
                {
                    IsProcessing = true;
                    MainWindow.OpenProDialog = false;
                    await SendAndUpdateAsyncFolders(dialog.FileName, cts.Token);
                }
                catch (OperationCanceledException)
                {
                }
            }
            // Ends the listing the same way in both branches: filters rebuilt, progress hidden,
            // controls unlocked and run flags cleared.
            btnClearFilesMenu.IsEnabled = true;
            FileFilterApplied = false;
            RefreshFileFilters();
            proDialog.lblProStatus.Text = "File listing is completed.";
            proDialog.pbStatus.Visibility = Visibility.Hidden;
            HideProgressBar();
            BtnStartOnStopOff();
            BtnFilterTiny.Visibility = Visibility.Visible;
            panelFilter.Width = 30;
            btnFilterMenu.IsEnabled = true;
            IsProcessing = false;
            stopProcess = false;
            TaskCancellingOrPausing = false;
            if (auto_start)
            {
                btnStart.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
            }
        }

        /// <summary>
        /// On a pool thread, lists one folder's files by the InitialFileTypes setting (0 common
        /// documents and text, 1 to 8 single families, 9 everything), then on the UI thread turns
        /// them into rows, appends them, drops duplicate paths and rebinds the list.
        /// </summary>
        private async Task FetchFilesFromDirectory(SearchOption so, string filepath, PauseOrCancelToken ct)
        {
            await Task.Run(async () =>
            {
                await ct.PauseIfRequested();
                ct.CancelIfRequested();
                if (stopProcess) return;
                IEnumerable<string> files = null;
                // Numbering for this batch continues after the rows already listed.
                ctrFolder = FileList.Count() + 1;
                try
                {
                    // Extension tests here are case-sensitive, so ".PDF" does not match case 6.
                    // Only case 9 with Skip Unsupported Files compares in lower case, against
                    // lstRestricted.
                    switch (Properties.Settings.Default.InitialFileTypes)
                    {
                        case 0:
                            // Where is lazy, so apart from the filtered case 9 the folder is
                            // actually walked when the rows are built on the UI thread below.
                            files = Directory.EnumerateFiles(filepath, "*.*", so).Where(s =>
                               s.EndsWith(".doc") || s.EndsWith(".dot") || s.EndsWith(".dotm") || s.EndsWith(".docm") ||
                               s.EndsWith(".pdf") || s.EndsWith(".docx") || s.EndsWith(".rtf") ||
                                s.EndsWith(".txt") || s.EndsWith(".csv") || s.EndsWith(".log") || s.EndsWith(".sql") || s.EndsWith(".xml") ||
                                s.EndsWith(".htm") || s.EndsWith(".html")
                                );
                            break;

                        case 1:
                            files = Directory.EnumerateFiles(filepath, "*.*", so).Where(s =>
                                       s.EndsWith(".dotm") || s.EndsWith(".docm") || s.EndsWith(".docx")
                                    );
                            break;

                        case 2:
                            files = Directory.EnumerateFiles(filepath, "*.*", so).Where(s =>
                                s.EndsWith(".doc") || s.EndsWith(".dot")
                                );
                            break;
                        case 3:
                            files = Directory.EnumerateFiles(filepath, "*.*", so).Where(s =>
                                       s.EndsWith(".rtf")
                                    );
                            break;
                        case 4:
                            files = Directory.EnumerateFiles(filepath, "*.*", so).Where(s =>
                                        s.EndsWith(".csv")
                                    );
                            break;

                        case 5:
                            files = Directory.EnumerateFiles(filepath, "*.*", so).Where(s =>
                                       s.EndsWith(".txt")
                                    );
                            break;
                        case 6:
                            files = Directory.EnumerateFiles(filepath, "*.*", so).Where(s =>
                                       s.EndsWith(".pdf")
                                    );
                            break;
                        case 7:
                            files = Directory.EnumerateFiles(filepath, "*.*", so).Where(s =>
                                       s.EndsWith(".xlsx") || s.EndsWith(".xlsm") || s.EndsWith(".xlsb") || s.EndsWith(".xltx")
                                    );
                            break;
                        case 8:
                            files = Directory.EnumerateFiles(filepath, "*.*", so).Where(s =>
                                      s.EndsWith(".xls") || s.EndsWith(".xlt")
                                    );
                            break;

                        case 9:
                            files = Directory.EnumerateFiles(filepath, "*.*", so);
                            if (auto_filter)
                            {
                                files = files.Where(t => !AppsVariables.lstRestricted.Any(d => t.ToLower().EndsWith(d.ToLower()))).ToList();
                            }
                            break;

                        default:
                            break;
                    }
                }
                catch
                {
                    // If building the query throws, for example for a missing folder, nothing is
                    // added from this folder.
                    return;
                }
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Paths containing "~$" anywhere are dropped.
                    files = files.Where(F => !F.Contains("~$"));
                    List<FileDetail> list = files.ToList().ConvertAll(StringToFile);
                    FileList.AddRange(list);

                    // Keeps the first row per path, so a folder listed twice adds each file once;
                    // this also makes FileList a new List object, hence the rebinding below.
                    FileList = FileList.GroupBy(x => x.FilePath).Select(x => x.First()).ToList();
                    lblFileListCount.Text = FileList.Count.ToString();
                    lblTotalFiles.Content = FileList.Count.ToString();
                    lstFileList.ItemsSource = FileList;
                    FileView = CollectionViewSource.GetDefaultView(FileList);
                    FileView.Refresh();
                    // The whole deduplicated list is appended, so FilesHolder can hold one path
                    // several times; RestoreFileList removes those repeats when it copies back.
                    FilesHolder.AddRange(FileList);

                    lblStatusInPb.Text = "Loading files from folder...";
                    this.UpdateProgress("Loading files from folder...", "Please wait...");
                    try
                    {
                        // Keeps the newest rows in view while a folder tree loads.
                        this.ScrollToEnd(lstFileList);
                    }
                    catch
                    {
                        lblStatusInPb.Text = "Error in ScrollToEnd...";
                        this.UpdateProgress("Error in ScrollToEnd...", "Please wait...");
                    }

                }), null);
            });

        }

        /// <summary>
        /// Empties the visible list after confirmation but leaves FilesHolder as it is, so undo can
        /// bring the files back through RestoreFileList.
        /// </summary>
        private void BtnClearFiles_Click(object sender, RoutedEventArgs e)
        {
            int ctr = FileList.Count;
            if (ctr.Equals(0)) return;
            var win = Fun.Alert("Empty List ...", "Do you want to clear file list?", "YES");
            if (win.ShowDialog().Value)
            {
                FileList.Clear();
                lblTotalFiles.Content = FileList.Count().ToString();
                lblFileListCount.Text = FileList.Count().ToString();
                btnFilterMenu.IsEnabled = false;
                FileFilterApplied = false;
                FileExtensions.Clear();
                btnClearFilesUndo.IsEnabled = true;
                panelFilter.Width = 0;
                BtnFilterTiny.Visibility = Visibility.Collapsed;
            }
            // Runs even when the user answers no.
            RefreshFileView();
        }

        #endregion AddFolder

        private void ChkAutoStart_Click(object sender, RoutedEventArgs e)
        {
            this.auto_start = (bool)ChkAutoStart.IsChecked;
        }

        /// <summary>
        /// Sets the read-only pattern box to the same address pattern as RegExPattern and selects
        /// the default option.
        /// </summary>
        private void OptEmail_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // These radio handlers can fire while the XAML is still loading, before later
                // controls exist, so they return when OptDefaultPattern is still null.
                if (OptDefaultPattern == null) return;
                this.OptDefaultPattern.Content = "Email";
                this.TxtRegExPattern.Text = "[A-Z0-9._%+-]+@[A-Z0-9.-]+\\.[A-Z]{2,6}";
                this.OptDefaultPattern.IsChecked = true;
                this.TxtRegExPattern.IsEnabled = false;
            }
            catch { }
        }

        /// <summary>
        /// Same as OptEmail_Checked, with a phone number pattern.
        /// </summary>
        private void OptPhone_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (OptDefaultPattern == null) return;
                this.OptDefaultPattern.Content = "Phone";
                this.TxtRegExPattern.Text = @"((\+|\+\s|\d{1}\s?|\()(\d\)?\s?[-\.\s\(]??){8,}\d{1}|\d{3}[-\.\s]??\d{3}[-\.\s]??\d{4}|\(\d{3}\)\s*\d{3}[-\.\s]??\d{4}|\d{3}[-\.\s]??\d{4})";
                this.OptDefaultPattern.IsChecked = true;
                this.TxtRegExPattern.IsEnabled = false;
            }
            catch { }
        }

        /// <summary>
        /// Switches to the custom pattern, seeds it with the first preset, applies the preset
        /// chosen in cmbCustom, then focuses and selects the box.
        /// </summary>
        private void OptItem_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (OptDefaultPattern == null) return;
                this.OptCustomPattern.Content = "Custom";
                this.OptCustomPattern.IsChecked = true;
                this.OptDefaultPattern.IsChecked = false;
                this.TxtRegExPatternCustom.IsEnabled = true;
                this.TxtRegExPatternCustom.Text = @"(https?://|www\.)([\w-]+\.)+[\w-]+([\w\-\.\/\?\%\&\=\+\;\#\,\!\?]*)";
                SelectCustomRegEx();
                this.TxtRegExPatternCustom.Focus();
                this.TxtRegExPatternCustom.SelectAll();
            }
            catch { }
        }

        /// <summary>
        /// Maps the preset drop-down to a pattern: indexes 0 to 7 fill the box with a fixed pattern
        /// and lock it, index 8 clears and unlocks it and puts the caret there for the user's own
        /// pattern. Any other index leaves the box as it is.
        /// </summary>
        private void SelectCustomRegEx()
        {
            if (cmbCustom == null || TxtRegExPatternCustom == null) return;
            if (cmbCustom.SelectedIndex == 0)
            {
                this.TxtRegExPatternCustom.IsEnabled = false;
                this.TxtRegExPatternCustom.Text = @"(https?://|www\.)([\w-]+\.)+[\w-]+([\w\-\.\/\?\%\&\=\+\;\#\,\!\?]*)";
            }
            if (cmbCustom.SelectedIndex == 1)
            {
                this.TxtRegExPatternCustom.IsEnabled = false;
                this.TxtRegExPatternCustom.Text = @"(Date(...|....|...|.|..)([0-9]?[0-9]|[0-9])(-|\/|.)[0-9]{2}(-|\/|.)[0-9]{4})";

            }
            if (cmbCustom.SelectedIndex == 2)
            {
                this.TxtRegExPatternCustom.IsEnabled = false;
                this.TxtRegExPatternCustom.Text = @"(SSN(...|.|..)\d{3}-\d{2}-\d{4})";
            }
            if (cmbCustom.SelectedIndex == 3)
            {
                this.TxtRegExPatternCustom.IsEnabled = false;
                this.TxtRegExPatternCustom.Text = @"\(?\d{3}\)?[. -]? *\d{3}[. -]? *[. -]?\d{4}";
            }
            if (cmbCustom.SelectedIndex == 4)
            {
                this.TxtRegExPatternCustom.IsEnabled = false;
                this.TxtRegExPatternCustom.Text = @"(\+91)?(-)?\s*?(91)?\s*?([6-9]{1}\d{2})-?\s*?(\d{3})-?\s*?(\d{4})";
            }
            if (cmbCustom.SelectedIndex == 5)
            {
                this.TxtRegExPatternCustom.IsEnabled = false;
                this.TxtRegExPatternCustom.Text = @"[01]?[- .]?(\([2-9]\d{2}\)|[2-9]\d{2})[- .]?\d{3}[- .]?\d{4}";
            }
            if (cmbCustom.SelectedIndex == 6)
            {
                this.TxtRegExPatternCustom.IsEnabled = false;
                this.TxtRegExPatternCustom.Text = @"<meta[\s]+[^>]*?name[\s]?=[\s""']+(.*?)[\s""']+content[\s]?=[\s""']+(.*?)[""']+.*?>";
            }
            if (cmbCustom.SelectedIndex == 7)
            {
                this.TxtRegExPatternCustom.IsEnabled = false;
                this.TxtRegExPatternCustom.Text = @"(?i)<a\b[^>]*?>(?<text>.*?)</a>";
            }
            if (cmbCustom.SelectedIndex == 8)
            {
                this.TxtRegExPatternCustom.IsEnabled = true;
                this.TxtRegExPatternCustom.Text = "";
                FocusManager.SetFocusedElement(this, TxtRegExPatternCustom);
                TxtRegExPatternCustom.SelectionStart = TxtRegExPatternCustom.Text.Length;
            }
        }

        #region Settings

        private void btnSaveSetting_Click(object sender, RoutedEventArgs e)
        {
            this.SaveSettings();
        }

        /// <summary>
        /// Copies the controls into user settings and saves them; CustomLine and CustomPage become
        /// the characters per line and per page used by UpdateList.
        /// </summary>
        private void SaveSettings()
        {
            Properties.Settings.Default.ListAmount = (bool)ChkAmount.IsChecked;
            Properties.Settings.Default.AutoStart = (bool)ChkAutoStart.IsChecked;
            Properties.Settings.Default.AutoSave = (bool)ChkAutoSave.IsChecked;
            Properties.Settings.Default.OverwriteFiles = (bool)ChkOverwriteFileList.IsChecked;
            Properties.Settings.Default.AutoFilter = (bool)ChkAutoFilterFiles.IsChecked;
            Properties.Settings.Default.AutoSaveFolder = this.TxtSaveFile.Text;
            Properties.Settings.Default.InitialFolder = this.TxtInitialDir.Text;
            Properties.Settings.Default.CustomRegEx = this.TxtRegExPatternCustom.Text;
            Properties.Settings.Default.InitialFileTypes = cmbFileFilter.SelectedIndex;
            // Convert.ToInt32 throws FormatException for a non-numeric size, which ends the method
            // before Save runs.
            Properties.Settings.Default.CustomLine = Convert.ToInt32(txtCustomLine.Text);
            Properties.Settings.Default.CustomPage = Convert.ToInt32(txtCustomPage.Text);
            Properties.Settings.Default.UnitRate = txtUnitRate.Value.Value;
            Properties.Settings.Default.CustomUnit = cmbCustomUnit.Text;
            Properties.Settings.Default.DefaultUnit = cmbDefaultUnit.Text;
            Properties.Settings.Default.CurrencySymbol = cmbSymbol.Text;
            Properties.Settings.Default.Save();

            var win = Fun.Alert("Settings ...", "Settings are saved successfully.", "OK");
            win.ShowDialog();
        }

        /// <summary>
        /// With reset, each setting listed below is first set back to the default from the settings
        /// definition; then the controls are filled from the settings.
        /// </summary>
        private void LoadSettings(bool reset = false)
        {
            if (reset)
            {
                Properties.Settings.Default.ListAmount = Convert.ToBoolean(Properties.Settings.Default.Properties["ListAmount"].DefaultValue);
                Properties.Settings.Default.AutoStart = Convert.ToBoolean(Properties.Settings.Default.Properties["AutoStart"].DefaultValue);
                Properties.Settings.Default.AutoSave = Convert.ToBoolean(Properties.Settings.Default.Properties["AutoSave"].DefaultValue);
                Properties.Settings.Default.OverwriteFiles = Convert.ToBoolean(Properties.Settings.Default.Properties["OverwriteFiles"].DefaultValue);
                Properties.Settings.Default.AutoFilter = Convert.ToBoolean(Properties.Settings.Default.Properties["AutoFilter"].DefaultValue);
                Properties.Settings.Default.InitialFolder = Properties.Settings.Default.Properties["InitialFolder"].DefaultValue.ToString();
                Properties.Settings.Default.CustomRegEx = Properties.Settings.Default.Properties["CustomRegEx"].DefaultValue.ToString();
                Properties.Settings.Default.InitialFileTypes = Convert.ToInt32(Properties.Settings.Default.Properties["InitialFileTypes"].DefaultValue);
                Properties.Settings.Default.CustomLine = Convert.ToInt32(Properties.Settings.Default.Properties["CustomLine"].DefaultValue);
                Properties.Settings.Default.CustomPage = Convert.ToInt32(Properties.Settings.Default.Properties["CustomPage"].DefaultValue);
                Properties.Settings.Default.UnitRate = Convert.ToDouble(Properties.Settings.Default.Properties["UnitRate"].DefaultValue);
                Properties.Settings.Default.DefaultUnit = Properties.Settings.Default.Properties["DefaultUnit"].DefaultValue.ToString();
                Properties.Settings.Default.CurrencySymbol = Properties.Settings.Default.Properties["CurrencySymbol"].DefaultValue.ToString();
                Properties.Settings.Default.CustomUnit = Properties.Settings.Default.Properties["CustomUnit"].DefaultValue.ToString();

            }
            ChkAmount.IsChecked = Properties.Settings.Default.ListAmount;
            txtCustomLine.Text = Properties.Settings.Default.CustomLine.ToString();
            txtCustomPage.Text = Properties.Settings.Default.CustomPage.ToString();
            txtUnitRate.Value = Properties.Settings.Default.UnitRate;
            cmbCustomUnit.Text = Properties.Settings.Default.CustomUnit;
            cmbDefaultUnit.Text = Properties.Settings.Default.DefaultUnit;
            cmbSymbol.Text = Properties.Settings.Default.CurrencySymbol;
            ChkAutoStart.IsChecked = Properties.Settings.Default.AutoStart;
            ChkOverwriteFileList.IsChecked = Properties.Settings.Default.OverwriteFiles;
            ChkAutoFilterFiles.IsChecked = Properties.Settings.Default.AutoFilter;
            // The auto-save path is always rebuilt from AutoSaveDir and App_Id and saved,
            // replacing any path stored by SaveSettings.
            Properties.Settings.Default.AutoSaveFolder = this.AutoSaveDir + "\\temp_ms_result_" + AppsVariables.App_Id + ".csv";
            Properties.Settings.Default.Save();
            this.TxtSaveFile.Text = Properties.Settings.Default.AutoSaveFolder;
            this.TxtInitialDir.Text = Properties.Settings.Default.InitialFolder;
            this.TxtRegExPatternCustom.Text = Properties.Settings.Default.CustomRegEx;
            cmbFileFilter.SelectedIndex = Properties.Settings.Default.InitialFileTypes;
            // Registration only ever ticks auto-save; an unregistered install leaves the box as it
            // is.
            if (Properties.Settings.Default.Registered)
            {
                ChkAutoSave.IsChecked = true;
            }
            try
            {
                if (AppsVariables.OnUserPanel == 1)
                {
                    btnManage.Visibility = Visibility.Visible;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// LoadSettings(true) also saves the defaults; afterwards the start folder shown is the
        /// Personal folder and the save file the default path, which reach the settings only
        /// through SaveSettings.
        /// </summary>
        private void LoadDefaultSettings()
        {
            LoadSettings(true);
            this.TxtInitialDir.Text = this.InitialDir;
            this.TxtSaveFile.Text = this.AutoSaveDir + "\\temp_ms_result_" + AppsVariables.App_Id + ".csv";
            if (String.IsNullOrEmpty(this.TxtInitialDir.Text))
            {
                this.TxtInitialDir.Text = this.InitialDir;
            }
        }

        private void btnResetSetting_Click(object sender, RoutedEventArgs e)
        {
            this.LoadDefaultSettings();
        }

        /// <summary>
        /// The picker starts in InitialDir and fills TxtInitialDir only when a folder is chosen.
        /// </summary>
        private void btnInitialDir_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new CommonOpenFileDialog { InitialDirectory = this.InitialDir, IsFolderPicker = true };
            if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }
            this.TxtInitialDir.Text = dialog.FileName;
        }

        /// <summary>
        /// Checking the custom option also checks OptItem, whose handler seeds and selects the
        /// custom pattern.
        /// </summary>
        private void OptCustomPattern_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TxtRegExPatternCustom == null) return;
                this.OptItem.IsChecked = true;
            }
            catch { }
        }

        /// <summary>
        /// The columns depend on Save All Columns and on the extract command. An unregistered
        /// install writes nothing. A failed write is shown, and false tells the caller so.
        /// </summary>
        private bool SaveToXLS(List<EmailDetail> lst, string filePath)
        {
            try
            {
                if (!Properties.Settings.Default.Registered)
                {
                    return false;
                }
                if (!this.SaveAllColumns)
                {
                    // The anonymous type's property names become the column headers, so this
                    // writes one column named Data.
                    var bytes = (from p in lst
                                 let Data = p.EmailId
                                 select new { Data }).ToExcel();
                    File.WriteAllBytes(filePath, bytes);
                }
                else if (MainWindow.CurrentExtractCommand.Equals("Email"))
                {
                    // Three columns for address results: the text, its domain and the file it came
                    // from.
                    var bytes = (from p in lst
                                 let Data = p.EmailId
                                 let Domain = p.Domain
                                 let SourceUrl = p.SourceFile
                                 select new { Data, Domain, SourceUrl }).ToExcel();
                    File.WriteAllBytes(filePath, bytes);
                }
                else
                {
                    var bytes = (from p in lst
                                 let Data = p.EmailId
                                 let SourceUrl = p.SourceFile
                                 select new { Data, SourceUrl }).ToExcel();
                    File.WriteAllBytes(filePath, bytes);
                }
            }
            catch (Exception ex)
            {
                Fun.Alert("Saving Result ...", "Error : " + ex.Message, "OK").ShowDialog();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes only the Words, Lines and Pages columns, with no file names. An unregistered
        /// install writes nothing. A failed write is shown, and false tells the caller so.
        /// </summary>
        private bool SaveToCsv(List<FileDetail> lst, string filePath)
        {
            try
            {
                if (!Properties.Settings.Default.Registered)
                {
                    return false;
                }
                // Default description; CsvContext writes one line per file from the three counts.
                var csv = new CsvFileDescription();
                var cc = new CsvContext();
                var data = from p in lst
                           let Words = p.Count
                           let Lines = p.LineCount
                           let Pages = p.PageCount
                           select new { Words, Lines, Pages };
                cc.Write(data, filePath, csv);
            }
            catch (Exception ex)
            {
                Fun.Alert("Saving Result ...", "Error : " + ex.Message, "OK").ShowDialog();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Guarded by EmailList having items; the text save goes through SaveTxtNow with list true.
        /// </summary>
        private void BtnSaveTxt_Click(object sender, RoutedEventArgs e)
        {
            if (EmailList.Count.Equals(0))
            {
                Fun.Alert("Saving Result ...", "There is no items in DATA LIST to save.", "OK").ShowDialog();
                return;
            }

            SaveTxtNow(true);
        }

        /// <summary>
        /// An unregistered user gets a notice, then AuthenticateApp may open signup or
        /// registration; the save continues only if the install is registered afterwards.
        /// </summary>
        private void SaveTxtNow(bool list)
        {
            if (!Properties.Settings.Default.Registered)
            {
                Fun.Alert("Saving Result ...", "Please register app to unlock save option.", "OK").ShowDialog();
            }

            if (!this.AuthenticateApp()) return;

            var dialog = new Microsoft.Win32.SaveFileDialog();
            // Default name is "Result_" plus the current time in the local culture with colons,
            // slashes and spaces removed; other separators, such as dots, stay.
            dialog.FileName = "Result_" + DateTime.Now.ToString().Replace(":", "").Replace("/", "").Replace(" ", "");
            dialog.DefaultExt = ".txt";
            dialog.Filter = "Text File (.txt)|*.txt";
            if (dialog.ShowDialog() == true)
            {
                // Shows the progress window for the save, then hides it again whether or not the
                // write worked.
                OpenProDialog = true;
                UpdateProgress("Saving data list...", "Please wait...");
                string filename = dialog.FileName;
                bool saved = false;
                // With list false, saved stays false and the method ends without the success
                // prompt.
                if (list)
                {
                    saved = SaveToCsv(FileList, filename);
                }
                AppsVariables.SavedFileName = filename;
                try
                {
                    MainWindow.OpenProDialog = false;
                    proDialog.Visibility = Visibility.Hidden;
                    if (!saved) return;
                    var win = Fun.Alert("File Saved!", "Data saved successfully. Press 'Yes' to open file.", "YES");
                    if (win.ShowDialog().Value)
                    {
                        // Opens the saved file with the program the shell associates with its
                        // extension.
                        System.Diagnostics.Process.Start(AppsVariables.SavedFileName);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same flow as SaveTxtNow, with a .csv default and filter.
        /// </summary>
        private void SaveCsvNow()
        {
            if (!Properties.Settings.Default.Registered)
            {
                Fun.Alert("Saving Result ...", "Please register app to unlock save option.", "OK").ShowDialog();
            }

            if (!this.AuthenticateApp()) return;

            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.FileName = "Result_" + DateTime.Now.ToString().Replace(":", "").Replace("/", "").Replace(" ", "");
            dialog.DefaultExt = ".csv";
            dialog.Filter = "Csv File (.csv)|*.csv";
            if (dialog.ShowDialog() == true)
            {
                MainWindow.OpenProDialog = true;
                UpdateProgress("Saving data list...", "Please wait...");
                string filename = dialog.FileName;
                // Writes FileList's per-file counts through SaveToCsv.
                bool saved = SaveToCsv(FileList, filename);
                AppsVariables.SavedFileName = filename;
                try
                {
                    MainWindow.OpenProDialog = false;
                    proDialog.Visibility = Visibility.Hidden;
                    if (!saved) return;
                    var win = Fun.Alert("File Saved!", "Data saved successfully. Press 'Yes' to open file.", "YES");
                    if (win.ShowDialog().Value)
                    {
                        System.Diagnostics.Process.Start(AppsVariables.SavedFileName);
                    }
                }
                catch
                {
                }
            }
        }

        private void BtnSaveCsv_Click(object sender, RoutedEventArgs e)
        {
            if (EmailList.Count.Equals(0))
            {
                Fun.Alert("Saving Result ...", "There is no items in DATA LIST to save.", "OK").ShowDialog();
                return;
            }
            SaveCsvNow();
        }

        /// <summary>
        /// Same flow as SaveCsvNow, but writes EmailList through SaveToXLS.
        /// </summary>
        private void btnSaveXlsx_Click(object sender, RoutedEventArgs e)
        {
            if (EmailList.Count.Equals(0))
            {
                Fun.Alert("Saving Result ...", "There is no items in DATA LIST to save.", "OK").ShowDialog();
                return;
            }

            if (!Properties.Settings.Default.Registered)
            {
                Fun.Alert("Saving Result ...", "Please register app to unlock save option.", "OK").ShowDialog();
            }

            if (!this.AuthenticateApp()) return;

            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.FileName = "Result_" + DateTime.Now.ToString().Replace(":", "").Replace("/", "").Replace(" ", "");
            dialog.DefaultExt = ".csv";
            dialog.Filter = "Excel File (.xlsx)|*.xlsx";
            if (dialog.ShowDialog() == true)
            {
                MainWindow.OpenProDialog = true;
                UpdateProgress("Saving data list...", "Please wait...");
                string filename = dialog.FileName;
                bool saved = SaveToXLS(EmailList, filename);
                AppsVariables.SavedFileName = filename;
                try
                {
                    MainWindow.OpenProDialog = false;
                    proDialog.Visibility = Visibility.Hidden;
                    if (!saved) return;
                    var win = Fun.Alert("File Saved!", "Data saved successfully. Press 'Yes' to open file.", "YES");
                    if (win.ShowDialog().Value)
                    {
                        System.Diagnostics.Process.Start(AppsVariables.SavedFileName);
                    }
                }
                catch
                {
                }
            }
        }

        private void btnClearMultiFilter_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the extension list with a file count each: a.pdf, b.pdf and c.txt give ".pdf" 2
        /// and ".txt" 1. Comparison is case-sensitive, so ".PDF" and ".pdf" are separate entries,
        /// and a file without extension gives an entry with empty text.
        /// </summary>
        private void RefreshFileFilters()
        {
            FileExtensions.Clear();
            try
            {
                foreach (var file in FileList)
                {
                    string ext = Path.GetExtension(file.FilePath);
                    if (!FileExtensions.Any(item => item.Text.Equals(ext)))
                    {
                        FileExtensions.Add(new FileFilterList(true, ext, 1));
                    }
                    else
                    {
                        // The Any check above keeps one entry per extension, so SingleOrDefault
                        // finds exactly one here.
                        FileExtensions.SingleOrDefault(F => F.Text.Equals(ext)).Counter++;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Refresh Filter : " + ex.ToString());
            }
        }

        private void BtnFilterFileTiny_Click(object sender, RoutedEventArgs e)
        {
            if (FileList.Count == 0) return;
            OpenFileFilterDialog();
        }

        /// <summary>
        /// With a filter active, FileList is first refilled from FilesHolder so the dialog sees
        /// every file; otherwise FilesHolder takes a snapshot of the list. After a true result,
        /// FileFilterApplied decides: still false shows the full list again, true keeps only files
        /// whose name ends with a checked extension, built on a pool thread and bound on the UI
        /// thread.
        /// </summary>
        private void OpenFileFilterDialog()
        {
            if (IsProcessing) return;
            if (FileFilterApplied)
            {
                FileList.Clear();
                FileList.AddRange(FilesHolder);
            }
            else
            {
                FilesHolder.Clear();
                FilesHolder.AddRange(FileList);
            }
            var win = new FileFilterDialog()
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            var result = win.ShowDialog();
            // Cancelling leaves FileList as it was set above.
            if (result == false)
            {
                return;
            }
            // FileFilterApplied is read after the dialog closes, so it reflects the state left by
            // the dialog.
            if (!FileFilterApplied)
            {
                FileList.Clear();
                FileList.AddRange(FilesHolder);
                lstFileList.ItemsSource = FileList;
                FileView = CollectionViewSource.GetDefaultView(FileList);
                FileView.Refresh();
                lblFileListCount.Text = FileList.Count().ToString();
                lblTotalFiles.Content = FileList.Count().ToString();
                btnClearFilesUndo.IsEnabled = false;
                FileFilterApplied = false;
                return;
            }
            Task.Factory.StartNew(() =>
            {
                var temp = new List<FileDetail>();
                foreach (var item in FileExtensions)
                {
                    if (item.Checked)
                    {
                        // Names are matched by their end, case-sensitively; files come out grouped
                        // in the order of the checked extensions, so all ".pdf" files precede the
                        // ".txt" ones when ".pdf" is listed first.
                        temp.AddRange(FilesHolder.Where(X => X.FileName.EndsWith(item.Text)));
                    }
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    FileList.Clear();
                    FileList.AddRange(temp);
                    lstFileList.ItemsSource = FileList;
                    FileView = CollectionViewSource.GetDefaultView(FileList);
                    FileView.Refresh();
                    lblFileListCount.Text = FileList.Count().ToString();
                    btnClearFilesUndo.IsEnabled = true;
                }));
            });
        }

        private void btnFilterClearFile_Click(object sender, RoutedEventArgs e)
        {
            RestoreFileList();
        }

        /// <summary>
        /// Puts back every distinct path from FilesHolder, keeping the first copy, clears the
        /// filter state and rebuilds the extension counts.
        /// </summary>
        private void RestoreFileList()
        {
            FileList.Clear();
            FileList.AddRange(FilesHolder.GroupBy(x => x.FilePath).Select(x => x.First()).ToList());
            lstFileList.ItemsSource = FileList;
            FileView = CollectionViewSource.GetDefaultView(FileList);
            FileView.Refresh();
            lblFileListCount.Text = FileList.Count().ToString();
            btnClearFilesUndo.IsEnabled = false;
            FileFilterApplied = false;
            RefreshFileFilters();
        }


        /// <summary>
        /// Hides completed rows: keeps those in FilesHolder whose status is not "Completed.",
        /// errors included; FilesHolder is unchanged, so undo brings them back.
        /// </summary>
        private void btnClearFilesFinished_Click(object sender, RoutedEventArgs e)
        {
            FileList.Clear();
            FileList.AddRange(FilesHolder.Where(F => !F.Status.Equals("Completed.")).ToList());
            lstFileList.ItemsSource = FileList;
            FileView = CollectionViewSource.GetDefaultView(FileList);
            FileView.Refresh();
            lblFileListCount.Text = FileList.Count().ToString();
            btnClearFilesUndo.IsEnabled = true;
        }

        /// <summary>
        /// The reverse: keeps only rows whose status is exactly "Completed.".
        /// </summary>
        private void btnClearFilesUnfinished_Click(object sender, RoutedEventArgs e)
        {
            FileList.Clear();
            FileList.AddRange(FilesHolder.Where(F => F.Status.Equals("Completed.")).ToList());
            lstFileList.ItemsSource = FileList;
            FileView = CollectionViewSource.GetDefaultView(FileList);
            FileView.Refresh();
            lblFileListCount.Text = FileList.Count().ToString();
            btnClearFilesUndo.IsEnabled = true;
        }

        private void btnClearFilesUndo_Click(object sender, RoutedEventArgs e)
        {
            RestoreFileList();
        }


        private void BtnFilterTinyEmail_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Checked keeps every column in SaveToXLS; unchecked leaves only the Data column.
        /// </summary>
        private void ChkSaveOnlyItems_Checked(object sender, RoutedEventArgs e)
        {
            this.SaveAllColumns = true;
        }

        private void ChkSaveOnlyItems_Unchecked(object sender, RoutedEventArgs e)
        {
            this.SaveAllColumns = false;
        }

        private void btnFilterClear_Click(object sender, RoutedEventArgs e)
        {
           
        }

        #endregion Settings

        private void mnuAbout_Click(object sender, RoutedEventArgs e)
        {
            this.AppAbout();
        }

        private void mnuContactSupport_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.AppContact("Enquiry");
        }

        private void mnuSendSuggestion_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.AppContact("Feature");
        }

        /// <summary>
        /// An empty ProfileUrl setting is reset to its default before it is opened.
        /// </summary>
        private void btnProfile_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Properties.Settings.Default.ProfileUrl))
            {
                Properties.Settings.Default.ProfileUrl = Properties.Settings.Default.Properties["ProfileUrl"].DefaultValue.ToString();
            }
            System.Diagnostics.Process.Start(Properties.Settings.Default.ProfileUrl);
        }

        /// <summary>
        /// Unregistered users get a notice and the registration dialog, and the box is unticked
        /// afterwards in every case, even if registration succeeded.
        /// </summary>
        private void ChkAutoSave_Checked(object sender, RoutedEventArgs e)
        {
            if (!Properties.Settings.Default.Registered)
            {
                Fun.Alert("Register App ...", "To unlock auto save option register app.", "OK").ShowDialog();
                this.AppRegister();
                this.ChkAutoSave.IsChecked = false;
            }
        }

        /// <summary>
        /// Opens the link's address with the shell and marks the event handled so WPF does not
        /// navigate itself.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        private void btnUniqueItems_Click(object sender, RoutedEventArgs e)
        {            
        }

        private void btnDupesItems_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Delete removes the selected rows; the numeric keypad moves them: + up one, - down one, *
        /// to the top, / to the bottom.
        /// </summary>
        private void lstFileList_KeyDown(object sender, KeyEventArgs e)
        {
            if (IsProcessing) return;

            if (e.Key == Key.Delete)
            {
                // The selection is copied first so the loop does not read SelectedItems while rows
                // are being removed.
                List<FileDetail> list = new List<FileDetail>();
                foreach (var item in lstFileList.SelectedItems)
                {
                    list.Add(item as FileDetail);
                }
                foreach (var item in list)
                {
                    FileList.Remove(item);
                }
                FileView.Refresh();
                RefreshFileFilters();
            }
            if (e.Key == Key.Add)
            {
                MoveFileListItemsUp();
            }
            if (e.Key == Key.Subtract)
            {
                MoveFileListItemsDown();
            }
            if (e.Key == Key.Divide)
            {
                MoveFileListItemsBottom();
            }
            if (e.Key == Key.Multiply)
            {
                MoveFileListItemsTop();
            }
        }

        #region AppAlert

        /// <summary>
        /// Shows the full custom message; yes opens the offer URL, reset to its default first if
        /// the setting is empty.
        /// </summary>
        private void btnCustomAlert_Click(object sender, RoutedEventArgs e)
        {
            var win = Fun.Alert("Notification!", AppsVariables.Custom_Message, "YES");
            if (win.ShowDialog().Value)
            {
                if (string.IsNullOrEmpty(Properties.Settings.Default.OfferUrl))
                {
                    Properties.Settings.Default.OfferUrl = Properties.Settings.Default.Properties["OfferUrl"].DefaultValue.ToString();
                }
                System.Diagnostics.Process.Start(Properties.Settings.Default.OfferUrl);
            }
        }

        #endregion AppAlert

        /// <summary>
        /// Opens the auto-save file when it exists; otherwise opens AutoSaveDir if that folder
        /// exists, or reports that there is nothing.
        /// </summary>
        private void btnOpenAutoSave_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(TxtSaveFile.Text))
            {
                return;
            }
            if (!File.Exists(TxtSaveFile.Text))
            {
                if (Directory.Exists(Path.GetFullPath(AutoSaveDir)))
                {
                    System.Diagnostics.Process.Start(Path.GetFullPath(AutoSaveDir));
                }
                else
                {
                    Fun.Alert("File does not exist.", "There is no file.", "OK").ShowDialog();
                }
            }
            else
            {
                System.Diagnostics.Process.Start(TxtSaveFile.Text);
            }
        }

        private void mnuSendProblem_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.AppContact("Issue");
        }

        /// <summary>
        /// A new preset choice reapplies its pattern to the custom box.
        /// </summary>
        private void cmbCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectCustomRegEx();
        }

        #region FileList

        /// <summary>
        /// Adds dropped paths the same way as the file dialog with a new token source; the
        /// overwrite and auto-start flags keep their last values.
        /// </summary>
        public async void lstView_Drop(object sender, DragEventArgs e)
        {
            if (IsProcessing) return;
            string[] pathToFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
            cts = new PauseOrCancelTokenSource();
            await AddFilesManually(pathToFiles, cts.Token);
        }

        /// <summary>
        /// Same removal as the Delete key in lstFileList_KeyDown.
        /// </summary>
        private void menuItemDelete_Click(object sender, RoutedEventArgs e)
        {
            if (IsProcessing) return;
            List<FileDetail> list = new List<FileDetail>();
            foreach (var item in lstFileList.SelectedItems)
            {
                list.Add(item as FileDetail);
            }
            foreach (var item in list)
            {
                FileList.Remove(item);
            }
            FileView.Refresh();
            RefreshFileFilters();
        }

        private void menuItemUpOne_Click(object sender, RoutedEventArgs e)
        {
            MoveFileListItemsUp();
        }

        /// <summary>
        /// Moves each selected row up one, in the order the rows were selected, on an
        /// ObservableCollection copy, then makes that copy FileList. Indexes come from the
        /// unchanged FileList, so with [A,B,C,D] and B then C selected, B goes to 0 and C then to
        /// 1, giving [B,C,A,D]. A selected row already at the top ends the loop, so rows selected
        /// after it stay.
        /// </summary>
        private void MoveFileListItemsUp()
        {
            if (IsProcessing) return;
            if (lstFileList.SelectedItems.Count < 1) return;
            // Nothing moves when every row is selected.
            if (lstFileList.SelectedItems.Count.Equals(lstFileList.Items.Count)) return;
            int ind = -1;
            var obs = new System.Collections.ObjectModel.ObservableCollection<FileDetail>(FileList);
            foreach (var item in lstFileList.SelectedItems)
            {
                FileDetail fd = item as FileDetail;
                ind = FileList.IndexOf(fd);
                if (ind.Equals(0))
                {
                    break;
                }
                if (ind > 0)
                {
                    obs.Move(ind, ind - 1);
                }
            }
            FileList = obs.ToList();
            lstFileList.ItemsSource = FileList;
            FileView = CollectionViewSource.GetDefaultView(FileList);
            FileView.Refresh();
            lstFileList.ScrollIntoView(lstFileList.SelectedItems[0]);
        }

        /// <summary>
        /// Mirror of MoveFileListItemsUp: walks the selection from the last selected back and ends
        /// on a row already at the bottom; with [A,B,C,D] and B selected the result is [A,C,B,D].
        /// </summary>
        private void MoveFileListItemsDown()
        {
            if (IsProcessing) return;
            if (lstFileList.SelectedItems.Count < 1) return;
            if (lstFileList.SelectedItems.Count.Equals(lstFileList.Items.Count)) return;
            var obs = new System.Collections.ObjectModel.ObservableCollection<FileDetail>(FileList);
            int ind = -1;
            for (int i = lstFileList.SelectedItems.Count - 1; i >= 0; i--)
            {
                FileDetail fd = lstFileList.SelectedItems[i] as FileDetail;
                ind = FileList.IndexOf(fd);
                if (ind.Equals(FileList.Count - 1))
                {
                    break;
                }
                if (ind < FileList.Count - 1)
                {
                    obs.Move(ind, ind + 1);
                }
            }
            FileList = obs.ToList();
            lstFileList.ItemsSource = FileList;
            FileView = CollectionViewSource.GetDefaultView(FileList);
            FileView.Refresh();
            lstFileList.ScrollIntoView(lstFileList.SelectedItems[lstFileList.SelectedItems.Count - 1]);
        }

        /// <summary>
        /// Removes the selected rows and inserts them at the head in selection order, editing
        /// FileList in place so only the view needs a refresh.
        /// </summary>
        private void MoveFileListItemsTop()
        {
            if (IsProcessing) return;
            if (lstFileList.SelectedItems.Count < 1) return;
            if (lstFileList.SelectedItems.Count.Equals(lstFileList.Items.Count)) return;
            var selected = new List<FileDetail>();
            foreach (var item in lstFileList.SelectedItems)
            {
                selected.Add(item as FileDetail);
            }
            foreach (var item in selected)
            {
                FileList.Remove(item);
            }
            FileList.InsertRange(0, selected);
            FileView.Refresh();
            lstFileList.ScrollIntoView(lstFileList.SelectedItems[0]);
        }

        /// <summary>
        /// Removes the selected rows and appends them in selection order; unlike the other moves it
        /// also runs when every row is selected.
        /// </summary>
        private void MoveFileListItemsBottom()
        {
            if (IsProcessing) return;
            if (lstFileList.SelectedItems.Count < 1) return;
            var selected = new List<FileDetail>();
            foreach (var item in lstFileList.SelectedItems)
            {
                selected.Add(item as FileDetail);
            }
            foreach (var item in selected)
            {
                FileList.Remove(item);
            }
            FileList.AddRange(selected);
            FileView.Refresh();
            lstFileList.ScrollIntoView(lstFileList.SelectedItems[lstFileList.SelectedItems.Count - 1]);
        }

        private void menuItemUpTop_Click(object sender, RoutedEventArgs e)
        {
            MoveFileListItemsTop();
        }

        private void menuItemDownOne_Click(object sender, RoutedEventArgs e)
        {
            MoveFileListItemsDown();
        }

        private void menuItemDownBottom_Click(object sender, RoutedEventArgs e)
        {
            MoveFileListItemsBottom();
        }

        #endregion FileList

        private void ChkDefaultPhone_Click(object sender, RoutedEventArgs e)
        {}

        /// <summary>
        /// Opens the user dashboard address from AppsVariables with the shell.
        /// </summary>
        private void btnManage_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(AppsVariables.UserDashboardUrl);
        }

        #region RibbonBar

        /// <summary>
        /// Minimises the window before opening support; minimising also hides the progress window
        /// through Window_StateChanged.
        /// </summary>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Properties.Settings.Default.SupportUrl))
            {
                Properties.Settings.Default.SupportUrl = Properties.Settings.Default.Properties["SupportUrl"].DefaultValue.ToString();
            }
            this.WindowState = WindowState.Minimized;
            System.Diagnostics.Process.Start(Properties.Settings.Default.SupportUrl);
        }

        private void ChkAmount_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Ignored for fewer than 3 files or during a run.
        /// </summary>
        private void btnFilterMenu_Click(object sender, RoutedEventArgs e)
        {
            if (FileList.Count < 3) return;
            if (IsProcessing) return;
            OpenFileFilterDialog();
        }

        /// <summary>
        /// Preset sizes in characters: index 1 sets 60 per line and 1,800 per page, any other 10
        /// and 300. Counting uses them only after SaveSettings stores them.
        /// </summary>
        private void cmbCustomUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Can fire while the XAML loads, before the size boxes exist.
            if (txtCustomLine == null) return;
            if (cmbCustomUnit.SelectedIndex == 1)
            {
                txtCustomLine.Text = "60";
                txtCustomPage.Text = "1800";
            }
            else
            {
                txtCustomLine.Text = "10";
                txtCustomPage.Text = "300";
            }
        }

        /// <summary>
        /// Saves the pricing choices, closes every window but this one and proDialog, and opens the
        /// summary modally, unlike EndProgress, which opens it without blocking.
        /// </summary>
        private void btnShowSummary_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.DefaultUnit = cmbDefaultUnit.Text;
            Properties.Settings.Default.UnitRate = txtUnitRate.Value.Value;
            Properties.Settings.Default.CurrencySymbol = cmbSymbol.Text;
            Properties.Settings.Default.Save();
            foreach (Window win in Application.Current.Windows)
            {
                if (win != this && win != proDialog)
                {
                    win.Close();
                }
            }

            var win2 = new FileStatsDialog()
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            win2.ShowDialog();
        }

        private void btnOrder_Click(object sender, RoutedEventArgs e)
        {
            this.AppUpdate();
        }

        /// <summary>
        /// After confirmation: with no run active but a pause or stop still pending, it hides
        /// progress and unlocks the controls. During a run it resumes a paused token before
        /// cancelling, because a paused loop waits in PauseIfRequested and would not reach
        /// CancelIfRequested otherwise, then sets stopProcess so the loops break at their next
        /// check.
        /// </summary>
        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            var win = Fun.Alert("Stop Extractor...", "Do you want to stop extractor ?", "YES");
            if (win.ShowDialog().Value)
            {
                if (!IsProcessing)
                {
                    if (TaskCancellingOrPausing)
                    {
                        this.HideProgressBar();
                        this.BtnStartOnStopOff();
                    }
                    return;
                }
                if (cts != null)
                {
                    // Resume also resets the button label to Pause, matching the unpaused state.
                    if (cts.IsPaused())
                    {
                        btnPauseResume.Label = "Pause";
                        cts.Resume();
                    }
                    cts.Cancel();
                }
                stopProcess = true;
                // IsProcessing is cleared at once, before the loop has actually ended;
                // DataExtractor's end code restores the controls.
                IsProcessing = false;
                TaskCancellingOrPausing = true;
                UpdateProgress("Stoping all open process...", "Please wait...");
            }
        }

        /// <summary>
        /// The button label carries the state. Resume continues the token, timer and clock and
        /// locks saving again; Pause, after confirmation and only during a run, pauses the token,
        /// freezes the clock, unlocks the save group and marks the button red.
        /// </summary>
        private void btnPauseResume_Click(object sender, RoutedEventArgs e)
        {
            if (btnPauseResume.Label == "Resume")
            {
                // cts is set here because Resume is only offered after Pause used the current
                // run's source.
                cts.Resume();
                this.timer.Start();
                Stop_Watch.Start();
                btnPauseResume.Label = "Pause";
                grpSave.IsEnabled = false;
                TaskCancellingOrPausing = false;
                IsProcessing = true;
                btnPauseResume.BorderBrush = null;
                btnPauseResume.Background = null;
                proDialog.pbStatus.IsIndeterminate = true;
                proDialog.btnProg.Visibility = Visibility.Collapsed;
                UpdateProgress("Resuming all paused process...", "Please wait...");
            }
            else
            {
                var win = Fun.Alert("Pause Extractor...", "Do you want to pause extractor ?", "YES");
                if (win.ShowDialog().Value)
                {
                    if (!IsProcessing)
                    {
                        return;
                    }
                    cts.Pause();
                    this.timer.Stop();
                    Stop_Watch.Stop();
                    btnPauseResume.Label = "Resume";
                    grpSave.IsEnabled = true;
                    IsProcessing = true;
                    stopProcess = false;
                    btnPauseResume.BorderBrush = Brushes.IndianRed;
                    btnPauseResume.Background = Brushes.AliceBlue;
                    TaskCancellingOrPausing = true;
                    proDialog.pbStatus.IsIndeterminate = false;
                    UpdateProgress("Process is being paused...", "Please wait...");
                }
            }
        }

        #endregion RibbonBar

        /// <summary>
        /// Sorts by header click: the column's binding path names the property, with FileName for
        /// columns without a DisplayMemberBinding; every header loses its arrow and the clicked one
        /// gets up or down from ApplySort's result.
        /// </summary>
        private void lstFileList_Click(object sender, RoutedEventArgs e)
        {
            if (IsProcessing) return;
            if (FileList.Count == 0) return;
            GridViewColumnHeader column = (e.OriginalSource as GridViewColumnHeader);
            if (column == null) return;

            if (column.Role == GridViewColumnHeaderRole.Padding) return;

            // The padding header to the right of the last column was excluded above, so Column is
            // set here.
            string sortBy = (column.Column.DisplayMemberBinding as Binding)?.Path?.Path;

            if (sortBy is null)
            {
                sortBy = "FileName";
            }

            foreach (GridViewColumn col in ((GridView)lstFileList.View).Columns)
            {
                col.HeaderTemplate = Resources["HeaderTemplateDefault"] as DataTemplate;
            }

            if (ApplySort(FileView, sortBy) == ListSortDirection.Ascending)
            {
                column.Column.HeaderTemplate = Resources["HeaderTemplateArrowUp"] as DataTemplate;
            }
            else
            {
                column.Column.HeaderTemplate = Resources["HeaderTemplateArrowDown"] as DataTemplate;
            }
        }

        /// <summary>
        /// Sorts by one property at a time. The same property again flips the direction; a
        /// different property, or no sort yet, starts ascending. Sorted by FileName ascending,
        /// clicking FileName gives descending, then clicking Status gives Status ascending. An
        /// empty name clears the sort and reports ascending; a null view changes nothing.
        /// </summary>
        public static ListSortDirection ApplySort(ICollectionView view, string propertyName)
        {
            ListSortDirection direction = ListSortDirection.Ascending;
            if (view is null)
            {
                return direction;
            }
            if (view.SortDescriptions.Count > 0)
            {
                SortDescription currentSort = view.SortDescriptions[0];
                if (currentSort.PropertyName == propertyName)
                {
                    if (currentSort.Direction is ListSortDirection.Ascending)
                    {
                        direction = ListSortDirection.Descending;
                    }
                    else
                    {
                        direction = ListSortDirection.Ascending;
                    }
                }
                view.SortDescriptions.Clear();
            }
            if (!string.IsNullOrEmpty(propertyName))
            {
                view.SortDescriptions.Add(new SortDescription(propertyName, direction));
            }
            return direction;
        }

        /// <summary>
        /// Reuses ProgressDialog without its bar as a short message owned by the main window; a
        /// pool task sleeps 50 random intervals of 0 to 49 ms, about 1.4 s on average and at most
        /// 2.45 s, then closes it on the dialog's own dispatcher.
        /// </summary>
        internal static void ShowSnackBar(string title, string msg)
        {
            ProgressDialog snackBar = new ProgressDialog()
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow
            };
            snackBar.pbStatus.Visibility = Visibility.Collapsed;
            snackBar.Title = title;
            snackBar.lblProStatus.Text = msg;
            snackBar.Show();
            Task.Factory.StartNew(() =>
            {
                for (int i = 1; i <= 50; i++)
                {
                    Random rnd = new Random();
                    int delay = rnd.Next(0, 50);
                    if (delay < 10)
                    {
                        delay = rnd.Next(0, 50);
                    }
                    System.Threading.Thread.Sleep(delay);
                }
                snackBar.Dispatcher.Invoke(new Action(() =>
                {
                    snackBar.Close();
                    snackBar = null;
                }));
            });
        }
    }
}
