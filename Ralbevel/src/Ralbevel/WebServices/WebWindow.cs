/*
 * Shows a web-hosted notice in a modal window. ShowDialog skips notices whose ID is already
 * excluded in the registry, downloads the page and strips its comments, then reads the title, body
 * color and meta tags to size, place and style the window. A WebBrowser renders the page,
 * sometimes above a row holding a close button and a "don't show again" check box. Every way of
 * closing ends in base.Close, and the ID is added to the exclude list when the user opts out.
 */
namespace Ralbevel.WebServices
{
    using System;
    using System.Diagnostics;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using Ralbevel.ApplicationUtils;

    internal class WebWindow : Window
    {
        /// <summary>
        /// Taken from the page name, and stays null when the address does not end in
        /// ".&lt;word&gt;.html".
        /// </summary>
        private string messageID;

        /// <summary>
        /// Caption for the check box; the check box is created only when a DontShowAgain meta tag
        /// supplies this caption.
        /// </summary>
        private string textDontShowAgain;

        private string textCloseButton;

        private WebBrowser webBrowser;
        private Grid grid;
        private CheckBox checkBoxDontShowAgain;
        private Button buttonClose;

        public WebWindow()
        {
        }

        /// <summary>
        /// Fetches the page synchronously on the calling thread. Returns false without showing
        /// anything when the notice is excluded, the page is empty or it is unclosable; otherwise
        /// it returns the result of the modal show.
        /// </summary>
        public new bool? ShowDialog(string url)
        {
            // For "news.a7.html" the ID is "a7"; the pattern is anchored at the end, so a query
            // string after ".html" yields no ID.
            Match matchID = Regex.Match(url, @"\.(\w+)\.html$");

            if (matchID.Success)
            {
                this.messageID = (matchID.Groups[1].Value);
                if (AppHelper.Instance.ExistsInRegistryMultiString("Services", "Exclude", this.messageID))
                {
                    base.Close();
                    return false;
                }
            }

            // download html document
            string html = GetHTMLDocument(url);

            // GetHTMLDocument turns any download failure into an empty string, so a failed
            // download and an empty page both end here.
            if (string.IsNullOrEmpty(html))
            {
                base.Close();
                Trace.WriteLine(string.Format("No HTML for {0}", url), "Ralbevel.Common.WebWindow");
                return false;
            }

            // remove all comments
            html = Regex.Replace(html, @"<!--(.|\s)*?-->", "");

            // Subscribed only after the early exits above, so those Close calls never reach
            // WebWindow_Closed; every close from here on does.
            this.Closed += new EventHandler(this.WebWindow_Closed);

            // extract title
            Match matchTitle = Regex.Match(html, @"<\s*title[^>]*>(?<title>[^<]*)</\s*title\s*>");
            // Comments were stripped above, so a commented-out title or meta tag has no effect
            // here or in the loop below; the title text stops at the first '<'.
            if (matchTitle.Success)
            {
                this.Title = matchTitle.Groups["title"].Value;
            }
            else
            {
                // Assumes the application has a main window, which also becomes the owner below.
                this.Title = System.Windows.Application.Current.MainWindow.Title;
            }

            this.ResizeMode = ResizeMode.CanResize;
            this.WindowStyle = WindowStyle.SingleBorderWindow;
            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.KeyDown += this.WebWindow_KeyDown;

            string strBGColor = null;
            // Matches only when bgcolor is the first attribute after "body", in double quotes; a
            // BackgroundColor meta tag read later in the loop overrides it.
            Match matchBGColor = Regex.Match(html, @"<body\s*bgcolor=""(?<bgcolor>[^""]*)""");
            if (matchBGColor.Success)
            {
                strBGColor = matchBGColor.Groups["bgcolor"].Value;
            }

            double top = 0;
            double left = 0;

            // Each tag needs id before content, both in double quotes, and must sit on its own
            // line: ".*>" runs to the last '>' on the line, so a second tag on that line is
            // swallowed. Unknown ids are only traced.
            foreach (Match meta in Regex.Matches(html, @"<\s*meta\s+id=""(?<id>[^""]*)""\s*content=""(?<content>[^""]*)"".*>"))
            {
                Trace.WriteLine(@"id =" + meta.Groups["id"].Value + " value = " + meta.Groups["content"].Value);
                if (meta.Groups["id"].Value == "Width")
                {
                    // Numeric values go through int.Parse, so a value like "400.5" or "auto"
                    // throws FormatException out of ShowDialog.
                    this.Width = int.Parse(meta.Groups["content"].Value);
                }
                else if (meta.Groups["id"].Value == "MinWidth")
                {
                    this.MinWidth = int.Parse(meta.Groups["content"].Value);
                }
                else if (meta.Groups["id"].Value == "MaxWidth")
                {
                    this.MaxWidth = int.Parse(meta.Groups["content"].Value);
                }
                else if (meta.Groups["id"].Value == "Height")
                {
                    this.Height = int.Parse(meta.Groups["content"].Value);
                }
                else if (meta.Groups["id"].Value == "MinHeight")
                {
                    this.MinHeight = int.Parse(meta.Groups["content"].Value);
                }
                else if (meta.Groups["id"].Value == "MaxHeight")
                {
                    this.MaxHeight = int.Parse(meta.Groups["content"].Value);
                }
                else if (meta.Groups["id"].Value == "WindowStyle")
                {
                    // Enum tags take the numeric value of the WPF enum, e.g. 0 is WindowStyle.None
                    // and 2 is ResizeMode.CanResize.
                    this.WindowStyle = (WindowStyle)int.Parse(meta.Groups["content"].Value);
                }
                else if (meta.Groups["id"].Value == "ResizeMode")
                {
                    this.ResizeMode = (ResizeMode)int.Parse(meta.Groups["content"].Value);
                }
                else if (meta.Groups["id"].Value == "ShowInTaskbar")
                {
                    this.ShowInTaskbar = bool.Parse(meta.Groups["content"].Value);
                }
                else if (meta.Groups["id"].Value == "DontShowAgain")
                {
                    this.textDontShowAgain = meta.Groups["content"].Value;
                }
                else if (meta.Groups["id"].Value == "CloseButton")
                {
                    this.textCloseButton = meta.Groups["content"].Value;
                }
                else if (meta.Groups["id"].Value == "WindowStartupLocation")
                {
                    this.WindowStartupLocation = (WindowStartupLocation)int.Parse(meta.Groups["content"].Value);
                }
                else if (meta.Groups["id"].Value == "Left")
                {
                    // Left and Top are only held here and applied after the loop, once every size
                    // tag has been read.
                    left = double.Parse(meta.Groups["content"].Value);
                }
                else if (meta.Groups["id"].Value == "Top")
                {
                    top = double.Parse(meta.Groups["content"].Value);
                }
                else if (meta.Groups["id"].Value == "WindowState")
                {
                    this.WindowState = (WindowState)int.Parse(meta.Groups["content"].Value);
                }
                else if (meta.Groups["id"].Value == "BackgroundColor")
                {
                    strBGColor = meta.Groups["content"].Value;
                }
            }

            // A negative Top or Left is measured from the bottom or right of the work area: with a
            // work area 1040 high, Height 300 and Top -20, the top becomes 1040 - 300 - 20 = 720.
            // This needs a Height or Width tag, because an unset size is NaN.
            if (this.WindowStartupLocation == WindowStartupLocation.Manual)
            {
                if (top < 0)
                {
                    top = SystemParameters.WorkArea.Height - this.Height + top;
                }

                this.Top = top;

                if (left < 0)
                {
                    left = SystemParameters.WorkArea.Width - this.Width + left;
                }

                this.Left = left;
            }

            bool controlPresent = false;

            // With Alt+F4 also blocked, a frameless window with no close button can only be closed
            // through a "#Close" or "#DontShowAgain" link. The test is a plain substring search
            // anywhere in the page, and a check box caption alone does not satisfy it.
            if (string.IsNullOrEmpty(this.textCloseButton) && this.WindowStyle == WindowStyle.None)
            {
                // first, validation, test for close link as the form has no close button
                controlPresent = false;

                // look for close
                if (html.Contains("#Close") || html.Contains("#DontShowAgain"))
                {
                    controlPresent = true;
                }

                if (!controlPresent)
                {
                    Trace.WriteLine(string.Format("Can't open document because missing close control or link"), "Ralbevel.Common.WebWindow");
                    base.Close();
                    return false;
                }
            }
            this.webBrowser = new WebBrowser();
            this.webBrowser.Navigating += this.webBrowser_Navigating;
            this.webBrowser.NavigateToString(html);

            // The grid is built only when at least one caption exists. The browser then fills the
            // star row, and the controls share the auto row below it.
            if (!string.IsNullOrEmpty(this.textDontShowAgain) || !string.IsNullOrEmpty(this.textCloseButton))
            {
                this.grid = new Grid();
                // Only colors starting with '#', such as "#FFFFFF", are converted; a named color
                // like "white" leaves the default background.
                if (!string.IsNullOrEmpty(strBGColor) && strBGColor.StartsWith("#"))
                {
                    BrushConverter conv = new BrushConverter();
                    this.grid.Background = (System.Windows.Media.Brush)conv.ConvertFrom(strBGColor);
                }

                RowDefinition rowDefinition1 = new RowDefinition();
                rowDefinition1.Height = new GridLength(1, GridUnitType.Star);
                Grid.SetRow(this.webBrowser, 0);
                this.grid.RowDefinitions.Add(rowDefinition1);
                RowDefinition rowDefinition2 = new RowDefinition();
                rowDefinition2.Height = new GridLength(1, GridUnitType.Auto);
                this.grid.RowDefinitions.Add(rowDefinition2);

                if (!string.IsNullOrEmpty(this.textCloseButton))
                {
                    this.buttonClose = new Button();
                    this.buttonClose.Content = this.textCloseButton;
                    this.buttonClose.MinWidth = 50;
                    this.buttonClose.Margin = new System.Windows.Thickness(8, 5, 8, 5);
                    this.buttonClose.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    this.buttonClose.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    this.buttonClose.Click += new System.Windows.RoutedEventHandler(this.buttonClose_Click);
                    Grid.SetRow(this.buttonClose, 1);
                    this.grid.Children.Add(this.buttonClose);
                }

                if (!string.IsNullOrEmpty(this.textDontShowAgain))
                {
                    this.checkBoxDontShowAgain = new CheckBox();
                    this.checkBoxDontShowAgain.Content = this.textDontShowAgain;
                    this.checkBoxDontShowAgain.Margin = new System.Windows.Thickness(8, 5, 8, 5);
                    this.checkBoxDontShowAgain.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    this.checkBoxDontShowAgain.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    Grid.SetRow(this.checkBoxDontShowAgain, 1);
                    this.grid.Children.Add(this.checkBoxDontShowAgain);
                }

                this.grid.Children.Add(this.webBrowser);
                this.Content = this.grid;
            }
            else
            {
                // put webbrowser directly under window if no buttons are requested
                this.Content = this.webBrowser;
            }

            return base.ShowDialog();
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close(false);
        }

        /// <summary>
        /// Covers closes that do not go through Close(bool), such as the window frame's close
        /// button. A close through Close(bool) with the box checked records the ID in both places.
        /// </summary>
        private void WebWindow_Closed(object sender, EventArgs e)
        {
            if (this.checkBoxDontShowAgain != null)
            {
                if (this.checkBoxDontShowAgain.IsChecked == true)
                {
                    AppHelper.Instance.AddRegistryMultiString("Services", "Exclude", this.messageID);
                }
            }
        }

        /// <summary>
        /// Declared with new, so it runs only when called through a WebWindow reference, while
        /// calls typed as Window reach the base Close. A true flag excludes the notice even when
        /// there is no check box.
        /// </summary>
        public new void Close(bool bDontShowAgain = false)
        {
            if (bDontShowAgain || (this.checkBoxDontShowAgain != null && this.checkBoxDontShowAgain.IsChecked == true))
            {
                AppHelper.Instance.AddRegistryMultiString("Services", "Exclude", this.messageID);
            }

            // Gives focus back to the main window before this one goes away, unless this window is
            // itself the main window.
            if (!this.Equals(Application.Current.MainWindow))
            {
                Application.Current.MainWindow.Activate();
            }

            base.Close();
        }

        private void webBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // The fragment match is exact and case-sensitive, so "#close" is ignored and the
            // browser navigates normally. The navigation itself is not cancelled; the window
            // simply closes.
            if (e.Uri != null && e.Uri.Fragment == "#Close")
            {
                this.Close(false);
            }
            else if (e.Uri != null && e.Uri.Fragment == "#DontShowAgain")
            {
                this.Close(true);
            }
        }

        private string GetHTMLDocument(string url)
        {
            // Any exception, from a malformed address to a network error, is traced and yields an
            // empty string.
            try
            {
                using (WebClient wc = new WebClient())
                {
                    wc.Encoding = Encoding.UTF8;
                    return wc.DownloadString(url);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Failed to download {0}: {1}", url, e.Message), "Ralbevel.Common.WebWindow");
            }

            return string.Empty;
        }

        /// <summary>
        /// Keyboard.Modifiers must be Alt alone, and F4 arrives as SystemKey because Alt
        /// combinations report Key.System; marking the event handled stops the default close.
        /// </summary>
        private void WebWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // disable close via alt + f4
            if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.F4)
            {
                e.Handled = true;
            }
        }
    }
}
