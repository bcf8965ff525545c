using Ralbevel.ApplicationUtils;
using Ralbevel.Localization;
using EMWrapper;
using TorsaVan.Properties;
using TorsaVan.View;
using TorsaVan.ViewModel;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace TorsaVan
{
    /// <summary>
    /// MainWindow.xaml ist die Basis-Ansicht zur Anwendung.
    /// </summary>
    public partial class MainWindow : Window
    {
        private HwndSource hwndSource;
        internal readonly Wrapper wrapper = new Wrapper();

        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        #region WM Messages
        public const int WM_SYSCOMMAND = 0x112;
        public const int WM_CLOSE = 0x0010;
        private const int WM_SHOWWINDOW = 0x0018;
        #endregion

        #region PopupMenu Flags für TrackPopupMenuEx function
        /// <summary>
        ///  PopupMenu will Rückgabe kommando-ID ohne Senden WM_COMMAND Nachricht (TME_RETURNCMD)
        ///  verwenden Sie das Rückgabe-Wert der Funktion
        /// </summary>
        public const UInt32 TPM_RETURNCMD = 0x0100;
        #endregion

        #region mu flags for MENUITEMINFO
        private const UInt32 MF_INSERT = 0x00000000;
        private const UInt32 MF_CHANGE = 0x00000080;
        private const UInt32 MF_APPEND = 0x00000100;
        private const UInt32 MF_DELETE = 0x00000200;
        private const UInt32 MF_REMOVE = 0x00001000;
        private const UInt32 MF_BYCOMMAND = 0x00000000;
        private const UInt32 MF_BYPOSITION = 0x00000400;
        private const UInt32 MF_SEPARATOR = 0x00000800;
        private const UInt32 MF_ENABLED = 0x00000000;
        private const UInt32 MF_GRAYED = 0x00000001;
        private const UInt32 MF_DISABLED = 0x00000002;
        private const UInt32 MF_UNCHECKED = 0x00000000;
        private const UInt32 MF_CHECKED = 0x00000008;
        private const UInt32 MF_USECHECKBITMAPS = 0x00000200;
        private const UInt32 MF_STRING = 0x00000000;
        private const UInt32 MF_BITMAP = 0x00000004;
        private const UInt32 MF_OWNERDRAW = 0x00000100;
        private const UInt32 MF_POPUP = 0x00000010;
        private const UInt32 MF_MENUBARBREAK = 0x00000020;
        private const UInt32 MF_MENUBREAK = 0x00000040;
        #endregion

        #region System Menu IDs
        private const uint SC_SIZE = 0xF000;
        private const uint SC_MOVE = 0xF010;
        private const uint SC_MINIMIZE = 0xF020;
        private const uint SC_MAXIMIZE = 0xF030;
        private const uint SC_NEXTWINDOW = 0xF040;
        private const uint SC_PREVWINDOW = 0xF050;
        private const uint SC_CLOSE = 0xF060;
        private const uint SC_RESTORE = 0xF120;
        #endregion

        #region Import DLL stuff
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
        [DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);
        [DllImport("user32.dll")]
        private static extern UInt32 TrackPopupMenuEx(IntPtr hMenu, UInt32 uFlags, int x, int y, IntPtr hWnd, IntPtr tpmParams);
        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        #endregion

        #region Functions


        /// <summary>
        /// Konstruktor der Hauptanwendung.
        /// </summary>
        public MainWindow()
        {
            // Attached before the handlers of the XAML, so the trial screen runs first on load.
            this.Loaded += this.OnLoaded;
            InitializeComponent();

            txtAppTitle.Visibility = Visibility.Collapsed;
            pathLogo.Visibility = Visibility.Collapsed;

            menuMain.Margin = new Thickness(10, 22, 0, 0);
            if (Settings.Default.StartMaximized)
                WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Event ist geworfen worden wenn Hauptfenster geladen ist.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            double version = 1.0;
            AssemblyFileVersionAttribute attr = Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyFileVersionAttribute)) as AssemblyFileVersionAttribute;
            if (attr != null)
            {
                version = App.ConvertVersionNumber(attr.Version);
            }
            bool showTrialLicenseMessage = true;

            try
            {
                wrapper.Initialize(Program.PhotoBoost, version, TranslationManager.Instance.CurrentLanguage.Name, Application.Current, showTrialLicenseMessage);
                if (!wrapper.ShowTrialScreen(this))
                {
                    Application.Current.Shutdown(0);
                    return;
                }
            }
            catch (Exception)
            {
                Application.Current.Shutdown(0);
                return;
            }
#if !PORTABLE
            if (Settings.Default.AutoUpdate)
            {
                wrapper.CheckForUpdate();
            }
#endif
        }

        #region Controls event
        /// <summary>
        /// Es kann das dekorierte Fenster skaliert werden.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResizeBorder_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.hwndSource == null)
            {
                this.hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            }

            Border border = (Border)sender;
            if (border != null)
            {
                if (this.WindowState != WindowState.Maximized)
                {
                    Point pos = e.GetPosition(border);
                    if (pos.X <= 5 && pos.X >= 0 && pos.Y <= 5 && pos.Y >= 0)
                    {
                        Mouse.OverrideCursor = Cursors.SizeNWSE;
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            SendMessage(this.hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)SC_SIZE + 4/*WMSZ_TOPLEFT*/, IntPtr.Zero);
                        }
                    }
                    else if (pos.X <= 5 && pos.X >= 0 && pos.Y <= border.ActualHeight && pos.Y >= border.ActualHeight - 5)
                    {
                        Mouse.OverrideCursor = Cursors.SizeNESW;
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            SendMessage(this.hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)SC_SIZE + 7/*WMSZ_BOTTOMLEFT*/, IntPtr.Zero);
                        }
                    }
                    else if (pos.X <= border.ActualWidth && pos.X >= border.ActualWidth - 5 && pos.Y >= 0 && pos.Y <= 5)
                    {
                        Mouse.OverrideCursor = Cursors.SizeNESW;
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            SendMessage(this.hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)SC_SIZE + 5/*WMSZ_TOPRIGHT*/, IntPtr.Zero);
                        }
                    }
                    else if (pos.X <= border.ActualWidth && pos.X >= border.ActualWidth - 5 && pos.Y <= border.ActualHeight && pos.Y >= border.ActualHeight - 5)
                    {
                        Mouse.OverrideCursor = Cursors.SizeNWSE;
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            SendMessage(this.hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)SC_SIZE + 8/*WMSZ_BOTTOMRIGHT*/, IntPtr.Zero);
                        }
                    }
                    else if (pos.X >= 0 && pos.X <= 5)
                    {
                        Mouse.OverrideCursor = Cursors.SizeWE;
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            SendMessage(this.hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)SC_SIZE + 1/*WMSZ_LEFT*/, IntPtr.Zero);
                        }
                    }
                    else if (pos.X <= border.ActualWidth && pos.X >= border.ActualWidth - 5)
                    {
                        Mouse.OverrideCursor = Cursors.SizeWE;
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            SendMessage(this.hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)SC_SIZE + 2/*WMSZ_RIGHT*/, IntPtr.Zero);
                        }
                    }
                    else if (pos.Y >= 0 && pos.Y <= 5)
                    {
                        Mouse.OverrideCursor = Cursors.SizeNS;
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            SendMessage(this.hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)SC_SIZE + 3/*WMSZ_TOP*/, IntPtr.Zero);
                        }
                    }
                    else if (pos.Y <= border.ActualHeight && pos.Y >= border.ActualHeight - 5)
                    {
                        Mouse.OverrideCursor = Cursors.SizeNS;
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            SendMessage(this.hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)SC_SIZE + 6/*WMSZ_BOTTOM*/, IntPtr.Zero);
                        }
                    }
                    else
                    {
                        Mouse.OverrideCursor = null;
                    }
                }
            }
        }

        /// <summary>
        /// Event ist geworfen worden wenn die Titelleiste angeklickt wird.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TopBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    if (WindowState == WindowState.Maximized)
                    {
                        WindowState = WindowState.Normal;
                    }
                    else
                    {
                        WindowState = WindowState.Maximized;
                    }
                    return;
                }
            }

            Point p = e.GetPosition(this); // window relative
            WindowInteropHelper wih = new WindowInteropHelper(this);
            var hwnd = wih.Handle;

            if (e.ChangedButton == MouseButton.Left)
            {
                // Header icon area clicked with primary button (display system menu)
                if (p.X <= 30 && p.Y <= 30)
                {
                    var doubleClick = e.ClickCount == 2;
                    var hMenu = GetSystemMenu(hwnd, false);

                    if (Application.Current.MainWindow.WindowState == WindowState.Normal)
                    {
                        EnableMenuItem(hMenu, SC_RESTORE, MF_DISABLED);
                        var cmd = TrackPopupMenuEx(hMenu,
                                                   TPM_RETURNCMD,
                                                   (int)(Application.Current.MainWindow.RestoreBounds.Left + ResizeBorder.BorderThickness.Left),
                                                   (int)(Application.Current.MainWindow.RestoreBounds.Top + ResizeBorder.BorderThickness.Top),
                                                   hwnd,
                                                   IntPtr.Zero);

                        if (cmd > 0)
                        {
                            PostMessage(hwnd, WM_SYSCOMMAND, new IntPtr(cmd), IntPtr.Zero);
                        }
                    }
                    else
                    {
                        EnableMenuItem(hMenu, SC_RESTORE, MF_ENABLED);
                        var cmd = TrackPopupMenuEx(hMenu, TPM_RETURNCMD, (int)PointToScreen(p).X, (int)PointToScreen(p).Y, hwnd, IntPtr.Zero);

                        if (cmd > 0)
                        {
                            PostMessage(hwnd, WM_SYSCOMMAND, new IntPtr(cmd), IntPtr.Zero);
                        }
                    }
                    return;
                }
            }

            // Header button pressed with primary button
            if (e.ButtonState == MouseButtonState.Pressed && e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
            else if (e.ChangedButton == MouseButton.Right)
            {
                // Header pressed with secondary button (display popup menu)
                var doubleClick = e.ClickCount == 2;             
                
                var hMenu = GetSystemMenu(hwnd, false);

                if (Application.Current.MainWindow.WindowState == WindowState.Normal)
                {   
                    // Window is in normal state, so disable the restore item in the popup menu
                    EnableMenuItem(hMenu, SC_RESTORE, MF_DISABLED);
                    var cmd = TrackPopupMenuEx(hMenu,
                                               TPM_RETURNCMD,
                                               (int)(Application.Current.MainWindow.RestoreBounds.Left + p.X),
                                               (int)(Application.Current.MainWindow.RestoreBounds.Top + p.Y),
                                               hwnd,
                                               IntPtr.Zero);

                    if (cmd > 0)
                    {
                        PostMessage(hwnd, WM_SYSCOMMAND, new IntPtr(cmd), IntPtr.Zero);
                    }
                }
                else
                {
                    // Window is not in normal state, so enable the Restore menu item
                    EnableMenuItem(hMenu, SC_RESTORE, MF_ENABLED);
                    var cmd = TrackPopupMenuEx(hMenu, TPM_RETURNCMD, (int)PointToScreen(p).X, (int)PointToScreen(p).Y, hwnd, IntPtr.Zero);

                    if (cmd > 0)
                    {
                        PostMessage(hwnd, WM_SYSCOMMAND, new IntPtr(cmd), IntPtr.Zero);
                    }
                }
            }
        }

        /// <summary>
        /// Event ist geworfen worden wenn Fenstergöße verändert wird.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                ButtonSizeRestore.Visibility = Visibility.Visible;
                ButtonMaximize.Visibility = Visibility.Collapsed;
            }
            else
            {
                ButtonSizeRestore.Visibility = Visibility.Collapsed;
                ButtonMaximize.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Event ist geworfen worden, wenn Fenster maximiert werden soll.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonMaximize_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState != WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Event ist geworfen worden, wenn maximiertes Fenster auf normale Größe verkleinert werden soll.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonSizeRestore_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState != WindowState.Normal)
            {
                this.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Event ist geworfen worden, wenn Fenster geschloßen werden soll.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Event ist geworfen worden, wenn Fenster minimizert werden soll.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState != WindowState.Minimized)
            {
                this.WindowState = WindowState.Minimized;
            }
        }
       
        /// <summary>
        /// Event ist geworfen worden, wenn Hauptfenster geladen worden.
        /// Es wird Defaultwerte für den Command des Main-View gesetzt.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.ConvertPhotoView.DataContext = this.DataContext;
            this.AdvancedSettingsView.DataContext = this.DataContext;

            // MainViewModel lässt sich direkt ansprechen, da die DataContext Eigenschaft alle abhängigen Komponenten setzen
            MainViewModel mainViewModel = this.DataContext as MainViewModel;

            if (mainViewModel != null)
            {
                // hole Parameter aus den Einstellungen
                mainViewModel.JobViewModel.AutoColorIsEnabled = Settings.Default.AutoColor;
                mainViewModel.JobViewModel.AutoOptimizeIsEnabled = Settings.Default.AutoOptimize;
                mainViewModel.JobViewModel.ColorValue = Settings.Default.ColorValue;
                mainViewModel.JobViewModel.OptimizeValue = Settings.Default.OptimizeValue;
            }
        }

        /// <summary>
        /// Event ist geworfen worden wenn Hauptfenster geöffnet wird.
        /// Es wird Hilfe-Seite geöffnet wenn F1 Taste gedrückt wird.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                AppHelper.Instance.CallHelp(null, "Help", false);
            }            
            else if (e.Key == Key.Escape)
            {
                MainViewModel mainViewModel = this.DataContext as MainViewModel;
                if (mainViewModel != null && mainViewModel.IsAdvancedSettingsVisible)
                {
                    mainViewModel.IsAdvancedSettingsVisible = false;
                }
            }
        }

        /// <summary>
        /// Event ist geworfen worden wenn Help Menü angeklickt ist.
        /// Es wird Hilfe-Seite zuständlich des ausgewählten Menüpunkts geöffnet.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            AppHelper.Instance.CallHelp(null, "Help", false);
        }

        /// <summary>
        /// Event ist geworfen worden wenn Hauptfenster geschloßen wird.
        /// Wenn erfolgreich kann MainViewModel mit aktuellen Parametern gespeichert werden.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            MainViewModel mainViewModel = this.DataContext as MainViewModel;

            if (mainViewModel != null)
            {
                Properties.Settings.Default.AutoColor = mainViewModel.JobViewModel.AutoColorIsEnabled;
                Properties.Settings.Default.AutoOptimize = mainViewModel.JobViewModel.AutoOptimizeIsEnabled;
                Properties.Settings.Default.ColorValue = mainViewModel.JobViewModel.ColorValue;
                Properties.Settings.Default.OptimizeValue = mainViewModel.JobViewModel.OptimizeValue;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Event ist geworfen worden wenn entsprechend gültige Datei(en) in Hauptfenster gezogen wird(werden).
        /// Nur die erste Datei wird geladen, wenn ihre Endung zum Dateifilter passt.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            MainViewModel mainViewModel = this.DataContext as MainViewModel;
            if (mainViewModel != null)
            {
                if (e.Data != null && e.Data is DataObject && ((DataObject)e.Data).ContainsFileDropList())
                {
                    StringCollection files = ((DataObject)e.Data).GetFileDropList();
                    if (files.Count > 0)
                    {
                        string file = files[0];
                        string extension = Path.GetExtension(file);

                        if (mainViewModel.ImagesViewModel.OpenFileFilter.Contains(extension.ToLower()))
                        {
                            mainViewModel.ImagesViewModel.LoadFileCommand.Execute(file);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Event ist geworfen worden wenn eine Datei über das Hauptfenster gezogen wird.
        /// Setzt den Drag-Effekt auf None wenn die zu ziehende Datei nicht gültig ist.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_DragOver(object sender, DragEventArgs e)
        {
            bool showEffect = true;

            if (e.Data.GetDataPresent(DataFormats.FileDrop, true) == true)
            {
                string[] files = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                if (files != null)
                {
                    MainViewModel mainViewModel = this.DataContext as MainViewModel;

                    foreach (string file in files)
                    {
                        string extension = Path.GetExtension(file);

                        if (!mainViewModel.ImagesViewModel.OpenFileFilter.Contains(extension.ToLower()))
                        {
                            showEffect = false;
                            break;
                        }
                    }
                }
            }
            else
            {
                showEffect = false;
            }

            if (!showEffect)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }
        #endregion
        #endregion
    }
}
