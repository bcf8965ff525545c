using System;
using System.Xml.XPath;
using Ralbevel.ClassFactory2;
using EMRegSysLib;
using System.Windows.Forms;
namespace Ralbevel.Registration.RegSys
{
	public sealed class RegSys:ComObject,IDisposable
	{
		private  IEMRegSys7 _RegSys = null;	// interface to registration system
		
		private RegStates regState;

		private  int MAX_FREEDEMODAYS=3;// max demo days
		private  int MAX_REGISTEREDDEMODAYS=7;// max demo days


		private ClassFactory2.ComObject.LibraryModule _EMRegSysModule = null;

		private string _ProductID;

		// Nested class for lazy initialization of instance
		// required so that default visibility constructor can access the 
		// security instance static constructor only when the static initializer is 
		// called and not when the RegSys is called
		private class Nested
		{
			// explicit static constructor so the instance is only created on first access
			static Nested()
			{
			}

			// instance is initialized when the class is loaded.
			internal static readonly RegSys instance =new RegSys();
		}
		/// <summary>
		/// Get an instance of the registration system.
		/// </summary>
		/// <returns>instance of the RegSys</returns>
		public static RegSys Instance
		{
			get{return Nested.instance;}
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Return the remaining days for which the product will still allow automatic application update
		/// </summary>
		public int RemainingUpdateDays
		{
			get { return getRemainigUpdateDays();}
		}

		/// <summary>
		/// Return the number of demodays during an unregistered phase.
		/// </summary>
		public int MaxFreeDemoDays
		{
			get { return MAX_FREEDEMODAYS;}
		}

		/// <summary>
		/// Return the number of demodays during an registered demo phase.
		/// </summary>
		public int MaxRegisteredDemoDays
		{
			get { return MAX_REGISTEREDDEMODAYS;}
		}

		// Returns the state of the product.
		public RegStates RegState
		{
			get { return getProductState();}
		}
		
		// Returns the amount of demodays. If negativ the product is in the final demoperiod.
		public int OverallDemoDays
		{
			get { return getMaxRemainigDemoDays();}
		}

		// Returns the remaining demodays. If negativ the product is in the final demoperiod.
		public int RemainingDemoDays
		{
			get { return getRemainigDemoDays();}
		}

		// Returns the url where to get update informations (not changeable)
		public string UpdateUrl
		{
			get { return getUpdateUrl();}
		}

		public UpdateInfo GetUpdateInfo
		{
			get { return getUpdateInfo();}
		}

		// Gets notifier url for service informations depending on this license
		public string ServiceNotifierUrl
		{
			get { return getServiceNotifier();}
		}

		// Gets notifier url for upgrade informations depending on this license
		public string UpgradeNotifierUrl
		{
			get { return getUpgradeNotifier();}
		}
		
		// Gets notifier url for plugin informations depending on this license
		public string PluginNotifierUrl
		{
			get { return getPluginNotifier();}
		}
		
		/// <summary>
		/// Gets the featureflags of the given license. The value is a combination of all bits.
		/// Bit-0 : FullProProduct / Player
		/// Bit-1 : ContentAuthoring
        /// Bit-2 : Contribution License
        /// Bit-3 : ExceedDemoDuration
		/// Bit-(31..4) free
		/// </summary>
		public double FeatureFlags
		{
			get { return getFeatureFlags();}
		}

		/// <summary>
		/// Gets true if the product is locked because of exceeded demo time.
		/// </summary>
		public bool IsLocked
		{
			get 
			{ 
				return RegStates.REGISTERED == regState || RegStates.FREEDEMO == regState || RegStates.REGISTEREDDEMO == regState ? false : true; 
			} 
		}


		/// <summary>
		/// Get the update informations. Return a xml string with update informations. 
		/// Should be called after RegSys instantiation. Call this method for get current 
		/// update informations
		/// </summary>
		/// <returns>update informations in xml format</returns>
		public string GetUpdateInfoXML()
		{
			return getUpdateInfoXML();
		}

		/// <summary>
		/// Get news xml string. It returns all news for specific product line 
		/// and for culture ID of current user
		/// </summary>
		/// <returns>news in xml string</returns>
		public string GetNewsXML()
		{
			return getNewsXML();
		}

		/// <summary>
		/// Get list of news.
		/// This property returns a view over the news. Each news in the 
		/// collection is a "Text" element of type XElement
		/// </summary>
		public System.ComponentModel.ICollectionView News
		{
			get 
			{ 
				System.Xml.Linq.XElement xDoc = System.Xml.Linq.XElement.Parse(getNewsXML());
				System.Xml.Linq.XElement news = xDoc.XPathSelectElement(@"News");
				return System.Windows.Data.CollectionViewSource.GetDefaultView(news.Elements("Text"));
			}
		}

		public enum KeyType 
		{
			DEMOKEY =0,
			FULLKEY =1,
			INVALID =2,
			ALREADYDEMO =3,
            PLUGINKEY =4,
			UNKOWN_BECAUSE_OFFLINE = 5
		};

		public enum NotifierType
		{
			SERVICE,
			UPGRADE,
			PLUGIN
		};

		public enum RegStates
		{
			REGISTERED,
			REGISTEREDDEMO,
			FREEDEMO,
			FREEDEMO_EXPIRED,
			REGISTEREDDEMO_EXPIRED,
			UNREGISTERED
		};

		// private constructor
		private RegSys(int nFreeDemoDays = -1, int nRegisteredDemoDays = -1)
		{
			//get demodays from attribute in assembly info
			System.Reflection.Assembly a = System.Reflection.Assembly.GetEntryAssembly();
            if (nFreeDemoDays < 0 )
            {
                ApplicationUtils.AssemblyEMRegSysFreeDemoDays emRegSysAttribute = (ApplicationUtils.AssemblyEMRegSysFreeDemoDays)Attribute.GetCustomAttribute(a,
                    typeof(ApplicationUtils.AssemblyEMRegSysFreeDemoDays));
                if (emRegSysAttribute == null)
                {
                    throw new Exception("Missing ataEMRegSysFreeDemoDays attribute in AssemblyInfo.cs:[assembly: ataEMRegSysFreeDemoDays(2)]");
                }
                MAX_FREEDEMODAYS = emRegSysAttribute.EMRegSysFreeDemoDays;
            }
            else
            {
                MAX_FREEDEMODAYS = nFreeDemoDays;
            }
			//get registered demodays from attribute in assembly info
            if (nRegisteredDemoDays < 0)
            {
                ApplicationUtils.AssemblyEMRegSysRegisteredDemoDays emRegSysRegisteredAttribute = (ApplicationUtils.AssemblyEMRegSysRegisteredDemoDays)Attribute.GetCustomAttribute(a,
                    typeof(ApplicationUtils.AssemblyEMRegSysRegisteredDemoDays));
                if (emRegSysRegisteredAttribute == null)
                {
                    throw new Exception("Missing AssemblyEMRegSysRegisteredDemoDays attribute in AssemblyInfo.cs:[assembly: AssemblyEMRegSysRegisteredDemoDays(2)]");
                }
                MAX_REGISTEREDDEMODAYS = emRegSysRegisteredAttribute.EMRegSysRegisteredDemoDays;
            }
            else
            {
                MAX_REGISTEREDDEMODAYS = nRegisteredDemoDays;
            }
			//get description (product ID) from attribute in assembly info
			string id = ((System.Reflection.AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(a,
				typeof(System.Reflection.AssemblyDescriptionAttribute))).Description;

			_ProductID = id;

			try
			{
				
				//load the COM creator interface
				// create the component

				IClassFactory2 cf = null;

				try
				{
                    cf = CoGetClassObject
                        (typeof(EMRegSysLib.CoEMRegSysClass).GUID,
                    	    CLSCTX.CLSCTX_INPROC_SERVER, IntPtr.Zero,
                    	    typeof(IClassFactory2).GUID) as IClassFactory2;
                }
				catch (System.Runtime.InteropServices.COMException e)
				{
					ApplicationUtils.AppHelper.Instance.Tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, e.Message);
					_EMRegSysModule = ComObject.LibraryModule.LoadModule("EMRegSys.dll");
					cf = GetClassFactory2(_EMRegSysModule, 
							typeof (EMRegSysLib.CoEMRegSysClass).GUID);
				}
                
				string applicationInstances = cf.RequestLicKey(0);
                    
				string header="{00000000-0000-0000-0000-000000000000}_LICENSE_HEADER_PLACEHOLDER_";

				int nH = header.Length;
				int nA = applicationInstances.Length;
				string licKey = "";
				int j = 0;
				for (int i=0; i<nH; i++)
				{
					licKey += header.Substring(i, 1);
					if (j >= nA)
					{
						j=0;
					}
					licKey += applicationInstances.Substring(j, 1);
					j++;
				}

                _RegSys = (EMRegSysLib.IEMRegSys7)cf.CreateInstanceLic(null, null, typeof(EMRegSysLib.IEMRegSys7).GUID, licKey);
                if (_RegSys != null)
                {
                    getProductState();
                }
			} 
			catch (System.Runtime.InteropServices.COMException e)
			{
				ApplicationUtils.AppHelper.Instance.Tracer.TraceEvent(System.Diagnostics.TraceEventType.Critical, 0, e.Message);

				System.Diagnostics.Trace.WriteLine(e.Message);
				throw new Exceptions.MissingComponentException
					("EMRegSys.dll", Exceptions.ActionType.OfferRepairAndOrUpdateFromBugreport);
			}
			catch (System.Exception e)
			{
				ApplicationUtils.AppHelper.Instance.Tracer.TraceEvent(System.Diagnostics.TraceEventType.Critical, 0, e.Message);


				System.Diagnostics.Trace.WriteLine(e.Message);
				throw new Exceptions.MissingComponentException
					("EMRegSys.dll", Exceptions.ActionType.OfferRepairAndOrUpdateFromBugreport);
			}
		}
		private RegStates getProductState()
		{
			DateTime dt=System.DateTime.Now;
			regState=RegStates.FREEDEMO_EXPIRED;

			double state = _RegSys.GetProductStateEx(ref _ProductID, (int)(MAX_FREEDEMODAYS), (int)(MAX_REGISTEREDDEMODAYS));

			if ( ((int)state)%100 == dt.Day && ((int)(state/1000))%100 == dt.Month && ((int)((state%1)*10000))%10000-456 == dt.Year)
			{
				int nState = ((int)(state/100))%10;

				if (nState >= 4)
				{
					regState = RegStates.REGISTERED;
				}
				else if (nState >= 3)
				{
					regState = RegStates.REGISTEREDDEMO;
				}
				else if (nState >= 2)
				{
					regState = RegStates.REGISTEREDDEMO_EXPIRED;
				}
				else if (nState >= 1)
				{
					regState = RegStates.FREEDEMO;
				}
				else
				{
					if (MAX_FREEDEMODAYS > 0 || MAX_REGISTEREDDEMODAYS > 0)
					{
						regState = RegStates.FREEDEMO_EXPIRED;
					}
					else
					{
						regState = RegStates.UNREGISTERED;
					}
				}
			}
			return regState;
		}
		private int getRemainigUpdateDays()
		{
			int nRet = 0;

			DateTime dt=System.DateTime.Now;
			if (RegState == RegStates.REGISTERED)
			{ 

				double state = _RegSys.GetRemainingUpdateDays(ref _ProductID);
			
				if((int)(state/1000) == dt.Month*dt.Day)
				{
					nRet = (int)((int)(state%1000));
				}
				else if((int)(state/1000) == dt.Month*dt.Day+1)
				{
					nRet = (int)((int)(state%1000))+1000;
				}
				else 
				{
					nRet = 0;
				}
				return nRet;
			}
			else 
			{
				return -1;
			}
		}
		private int getMaxRemainigDemoDays()
		{
			return _RegSys.GetMaxDemoDays(ref _ProductID, MAX_FREEDEMODAYS);
		}
		private int getRemainigDemoDays()
		{
			return _RegSys.GetProductRemainigDemoDays(ref _ProductID, MAX_FREEDEMODAYS, MAX_REGISTEREDDEMODAYS);
		}
		public KeyType registerSerial(string sSerial)
		{
			if(sSerial.Length != 34)
			{
				return KeyType.INVALID;
			}

			double state = _RegSys.RegisterProduct(ref sSerial, ref _ProductID); 

            if (state == 45657.798365)
            {
                return KeyType.UNKOWN_BECAUSE_OFFLINE;
            }
			DateTime dt=System.DateTime.Now;
			
			if ( ((int)state)%100 == dt.Day && ((int)(state/1000))%100 == dt.Month && ((int)((state%1)*10000))%10000-456 == dt.Year)
			{
				if ( ((int)(state/100))%10 == 5 )
				{
					return KeyType.FULLKEY;
				}
                else if (((int)(state / 100)) % 10 == 7)
                {
                    return KeyType.PLUGINKEY;
                }
				else if( ((int)(state/100))%10 == 3 )
				{
					return KeyType.ALREADYDEMO;
				}
				else if (((int)(state/100))%10 == 1)
				{
					return KeyType.DEMOKEY;
				}
				else
				{
					return KeyType.INVALID;
				}
			}
			else
			{
				return KeyType.INVALID;
			}
		}
		private string getUpdateUrl()
		{
			string retVal;
			try
			{
				retVal = _RegSys.GetUpdateURL(ref _ProductID);
			}
			catch(System.Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message);
				return "no";
			}
			
			return retVal;
		}
		private string getServiceNotifier()
		{
			return _RegSys.RequestService(ref _ProductID,ERequestType.RT_SERVICE);
		}
		private string getUpgradeNotifier()
		{
			return _RegSys.RequestService(ref _ProductID,ERequestType.RT_UPGRADE);
		}
		private string getPluginNotifier()
		{
			return _RegSys.RequestService(ref _ProductID, ERequestType.RT_PLUGIN);
		}
		private double getFeatureFlags()
		{
			return _RegSys.GetFeatureFlags(ref _ProductID);

		}
		private string getUpdateInfoXML()
		{
			try
			{
                string aOffers = string.Empty;
                string aHashCodes = string.Empty;

                string ret = _RegSys.GetUpdateInfoXML(ref aOffers, ref aHashCodes);
				return ret;
			}
			catch(System.Exception e)
			{
                System.Windows.Forms.MessageBox.Show(System.Threading.Thread.CurrentThread.ManagedThreadId + "\n\n" + e.ToString());
            }
			return string.Format("<root created=\"{0}\" version=\"1.0\"><Result>{1}</Result></root>", string.Format("{0:s}", DateTime.Now), "E_FAIL");
		}

        private UpdateInfo getUpdateInfo()
        {
            try
            {
                System.Xml.Linq.XElement xDoc = System.Xml.Linq.XElement.Parse(getUpdateInfoXML());
                System.Xml.Linq.XElement info = xDoc.XPathSelectElement(@"UpdateInfo");
                if(info != null)
                {
                    return new UpdateInfo(
                        info.Element("Version") != null? info.Element("Version").Value : "",
                        info.Element("Url") != null ? info.Element("Url").Value : "",
                        info.Element("ChangeLogUrl") != null ? info.Element("ChangeLogUrl").Value : "",
                        info.Element("UpgradeCode") != null ? info.Element("UpgradeCode").Value : "");
                }
                return new UpdateInfo();
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
            }
            return null;
        }

        private string getNewsXML()
		{
			string culture = System.Threading.Thread.CurrentThread.CurrentUICulture.LCID.ToString();
			try
			{
				string ret = _RegSys.GetNewsXML(ref _ProductID, ref culture, 3);
				return ret;
			}
			catch(System.Exception e)
			{
                System.Windows.Forms.MessageBox.Show(System.Threading.Thread.CurrentThread.ManagedThreadId + "\n\n" + e.ToString());
            }
			return string.Format("<root created=\"{0}\" version=\"1.0\"><Result>{1}</Result></root>", string.Format("{0:s}", DateTime.Now), "E_FAIL");
		}
	}
}
