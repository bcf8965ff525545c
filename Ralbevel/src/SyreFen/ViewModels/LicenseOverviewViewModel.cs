/*
 * Builds two observable lists of license view models, licenses and teasers, from XML returned by
 * the version 4 registration system, and exposes bought and unbought subsets of the license list.
 * Init is the entry point. It returns at once unless it is called with the version 4 model.
 * Otherwise it fetches the XML, clears both lists, walks down to the LicenseInfos element and
 * turns each child into a LicenseViewModel, then reads a Teasers element if one directly follows.
 * Purchase state and visibility for each entry come from queries to the same registration system
 * instance. BoughtLicenses and AvailableLicenses are recomputed on every read, so Init raises
 * change notifications for them once loading ends.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Ralbevel.ApplicationUtils;
using Ralbevel.Registration.RegSys4;
using System.Diagnostics;
using Ralbevel.Mvvm;


namespace SyreFen.ViewModels
{  /// <summary>
   /// Gets the list of licences from registration system
   /// </summary>
    [Locator("LicenseOverviewViewModel")]
    class LicenseOverviewViewModel : ViewModelBase
    {
        #region Private member

        /// <summary>
        /// Backing list for Licenses. Init clears and refills this same instance rather than
        /// replacing it, so bound views see the changes through collection notifications.
        /// </summary>
        ObservableCollection<LicenseViewModel> licenses = new ObservableCollection<LicenseViewModel>();
        ObservableCollection<LicenseViewModel> teasers = new ObservableCollection<LicenseViewModel>();

        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the licenses.
        /// </summary>
        /// <value>
        /// The list of licenses.
        /// </value>
        public ObservableCollection<LicenseViewModel> Licenses
        {
            get { return licenses; }
            // Replacing the collection notifies only Licenses. BoughtLicenses and
            // AvailableLicenses are not notified here, although they are derived from this list.
            set { licenses = value; OnPropertyChanged("Licenses"); }
        }

        /// <summary>
        /// Gets known licenses.
        /// </summary>
        /// <value>
        /// The list of bought licenses.
        /// </value>
        public ObservableCollection<LicenseViewModel> BoughtLicenses
        {
            get
            {
                // Returns a new snapshot on every get. Later changes to Licenses or to an entry's
                // Bought flag show up only after the property is read again, which is why Init
                // raises this name at the end.
                return new ObservableCollection<LicenseViewModel>(this.licenses.Where(x => x.Bought));
            }
            private set
            {
            }
        }

        /// <summary>
        /// Gets unknown licenses.
        /// </summary>
        /// <value>
        /// The list of unbought licenses.
        /// </value>
        public ObservableCollection<LicenseViewModel> AvailableLicenses
        {
            get
            {
                // The complement of BoughtLicenses, so the two together hold every entry of
                // licenses exactly once.
                return new ObservableCollection<LicenseViewModel>(this.licenses.Where(x => !x.Bought));
            }
            private set
            {
            }
        }

        /// <summary>
        /// Gets or sets the teasers.
        /// </summary>
        /// <value>
        /// The teasers.
        /// </value>
        public ObservableCollection<LicenseViewModel> Teasers
        {
            get { return teasers; }
            set { teasers = value; OnPropertyChanged("Teasers"); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets all know licenses for a given registration system and creates a license overview
        /// list.
        /// </summary>
        /// <param name="fSys">Model of registration system.</param>
        public void Init(EMREGSYSMODEL fSys = EMREGSYSMODEL.EMRegSysModelUnkown)
        {
            string licenseInfoXML = "";
            RegSys4 regSys4 = null;

            // Any other model, including the default unknown one, returns before the lists are
            // cleared, so the earlier contents stay.
            if (fSys == EMREGSYSMODEL.EMRegSysModelVersion4)
            {
                try
                {
                    regSys4 = (RegSys4)RegSys4.Instance;
                    // If Instance is null, the XML stays empty. LoadXml then throws in the second
                    // try block after both lists have already been cleared, and that error is
                    // traced.
                    if (RegSys4.Instance != null)
                        licenseInfoXML = regSys4.GetAvailableLicenseInfoXML();
                }
                catch (Exception ex)
                {
                    // A failure while getting the instance or the XML is traced as critical and
                    // leaves both lists untouched.
                    AppHelper.Instance.Tracer.TraceEvent(TraceEventType.Critical, 0, ex.Message);
                    return;
                }
            }
            else
                return;
            // Clearing happens only after a successful fetch, so a failed fetch keeps the previous
            // entries.
            Licenses.Clear();
            Teasers.Clear();

            try
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                // With no resolver, external resources such as DTDs referenced by the XML are not
                // fetched during loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(licenseInfoXML);

                System.Xml.XmlNode root = xmlDoc.DocumentElement;
                // Follows first children down until it reaches an element named LicenseInfos. If
                // there is none, it stops at the deepest first descendant, and that node's
                // children are read as licenses.
                while (root.Name != "LicenseInfos" && root.HasChildNodes)
                {
                    root = root.FirstChild;
                }

                System.Xml.XmlNodeList nodes = root.ChildNodes;
                for (int i = 0; i < nodes.Count; i++)
                {
                    System.Xml.XmlNode node = nodes.Item(i);

                    // Receives the position and whether this node is the last one in the list.
                    LicenseViewModel lvm = new LicenseViewModel(i, (i + 1) == nodes.Count);
                    string shortName = "";
                    string licenseId = null;
                    string licenseName = null;
                    string infoLink = null;
                    string buyLink = null;
                    string localShortName = null;
                    // Holds the Price text, which becomes the displayed price when no localized
                    // short name is found.
                    string id = "";
                    string showIfLicensed = "";
                    string showConditions = "";
                    System.Xml.XmlNodeList licenseNameChilds = node.ChildNodes;
                    for (int j = 0; j < licenseNameChilds.Count; j++)
                    {
                        System.Xml.XmlNode childNode = licenseNameChilds.Item(j);
                        if (childNode.LocalName == "Id")
                            licenseId = childNode.InnerText;
                        else if (childNode.LocalName == "Name")
                            licenseName = childNode.InnerText;
                        else if (childNode.LocalName == "InfoLink")
                            infoLink = childNode.InnerText;
                        else if (childNode.LocalName == "ShortName")
                            shortName = "ShortName_" + childNode.InnerText;
                        else if (childNode.LocalName == shortName)
                            localShortName = childNode.InnerText;
                        else if (childNode.LocalName == "Price")
                            id = childNode.InnerText;
                        else if (childNode.LocalName == "BuyLink")
                            buyLink = childNode.InnerText;
                        else if (childNode.LocalName == "ShowIfLicensedName")
                            showIfLicensed = childNode.InnerText;
                        else if (childNode.LocalName == "ShowConditions")
                            showConditions = childNode.InnerText;
                    }

                    lvm.Id = licenseId;
                    // A node without an Id child leaves licenseId null. ToString then throws, and
                    // the outer catch ends the load, keeping the entries already added.
                    lvm.Name = "License_" + licenseId.ToString();
                    lvm.InfoLink = infoLink;
                    // For example, with Price 9.99 and no matching ShortName_ element, Price shows
                    // 9.99.
                    if (string.IsNullOrWhiteSpace(localShortName))
                        localShortName = id;
                    lvm.Price = localShortName;
                    lvm.BuyLink = buyLink;
                    // Bought becomes true if the named license is available, or if any name in
                    // ShowConditions is available. It is never set back to false here.
                    if (regSys4.IsNamedLicenseAvailable(licenseName))
                        lvm.Bought = true;
                    if (!string.IsNullOrWhiteSpace(showConditions))
                    {
                        // For example, "A;B" checks A and then B, and stops at the first available
                        // one.
                        foreach (string item in showConditions.Split(';').AsEnumerable())
                        {
                            if (regSys4.IsNamedLicenseAvailable(item))
                            {
                                lvm.Bought = true;
                                break;
                            }
                        }
                    }
                    // Visibility is set only when ShowIfLicensedName has text. Otherwise it keeps
                    // the LicenseViewModel default.
                    if (!string.IsNullOrWhiteSpace(showIfLicensed))
                        lvm.Visibility = regSys4.EvaluateCondition(showIfLicensed);

                    this.Licenses.Add(lvm);
                }

                // get teasers
                root = root.NextSibling;

                // Teasers must be the sibling immediately after the license container. If it is
                // not, no teasers are loaded.
                if (root != null && root.Name == "Teasers")
                {
                    nodes = root.ChildNodes;
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        System.Xml.XmlNode node = nodes.Item(i);

                        // Teaser positions restart at zero and are independent of the license
                        // positions.
                        LicenseViewModel lvm = new LicenseViewModel(i, (i + 1) == nodes.Count);
                        string shortName = "";
                        string licenseId = null;
                        string licenseName = null;
                        string infoLink = null;
                        string buyLink = null;
                        string localShortName = null;
                        string id = "";
                        string imageUri = null;
                        System.Xml.XmlNodeList licenseNameChilds = node.ChildNodes;
                        for (int j = 0; j < licenseNameChilds.Count; j++)
                        {
                            System.Xml.XmlNode childNode = licenseNameChilds.Item(j);
                            if (childNode.LocalName == "Id")
                                licenseId = childNode.InnerText;
                            else if (childNode.LocalName == "Name")
                                licenseName = childNode.InnerText;
                            else if (childNode.LocalName == "InfoLink")
                                infoLink = childNode.InnerText;
                            else if (childNode.LocalName == "ShortName")
                                shortName = "ShortName_" + childNode.InnerText;
                            else if (childNode.LocalName == shortName)
                                localShortName = childNode.InnerText;
                            else if (childNode.LocalName == "Price")
                                id = childNode.InnerText;
                            else if (childNode.LocalName == "BuyLink")
                                buyLink = childNode.InnerText;
                            else if (childNode.LocalName == "ImageUri")
                                imageUri = childNode.InnerText;
                        }

                        lvm.Id = licenseId;
                        lvm.Name = "License_" + licenseId.ToString();
                        lvm.InfoLink = infoLink;
                        if (string.IsNullOrWhiteSpace(localShortName))
                            localShortName = id;
                        lvm.Price = localShortName;
                        lvm.BuyLink = buyLink;
                        if (regSys4.IsNamedLicenseAvailable(licenseName))
                            lvm.Bought = true;
                        // For teasers, the ImageUri text is what goes to EvaluateCondition and
                        // decides visibility, in the same way ShowIfLicensedName does for
                        // licenses.
                        if (!string.IsNullOrWhiteSpace(imageUri))
                            lvm.Visibility = regSys4.EvaluateCondition(imageUri);
                        this.Teasers.Add(lvm);
                    }
                }
                // Needed because the two derived properties are snapshots. They are raised only
                // when parsing finishes without an exception.
                OnPropertyChanged("BoughtLicenses");
                OnPropertyChanged("AvailableLicenses");
            }
            catch (Exception ex)
            {
                // Parsing errors are traced at Error level. No notification for the derived lists
                // is raised, and the lists keep whatever was added before the exception.
                AppHelper.Instance.Tracer.TraceEvent(TraceEventType.Error, 0, ex.Message);
            }
        }
        #endregion

    }
}
