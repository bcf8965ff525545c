using System;

namespace Ralbevel.ApplicationUtils
{
	public enum EMREGSYSMODEL
	{
		EMRegSysModelUnkown = 0,					// Registration System implementation unkown -> Assumed to be ESD 4.1.2
		EMRegSysModelSerialWithDuration = 1,		// Version 4.1.2 - EMRegSys.dll
		EMRegSysModelFeatureFlags = 2,				// Version 4.2.0.0 - EMRegSys.dll "RegisterProduct" returns Featureflags from License
		EMRegSysModelFeatureFlagsEx = 3,			// EMRegSys.dll "RegisterProduct" returns Featureflags from License and cluster continuously runs
		EMRegSysModelVersion4 = 4					// Version 4 - EMRegSys.dll rewritten using new EMRegSys license engine.
	}

	public enum HDX4VIDEOSITESVERSION
	{
		HDX4VideoSitesNotUsed = 0,					// HDX4VideoSites.dll is not used
		HDX4VideoSitesVersion1 = 1,					// HDX4VideoSites.dll Version 1.x.x.x - Pessimistic Lock Model
		HDX4VideoSitesVersion3 = 3					// HDX4VideoSites.dll Version 3.x.x.x - Optimistic Coarse Lock Model
	}


	[AttributeUsage(AttributeTargets.Assembly)]
	public class AssemblyEMRegSysVersionAttribute :Attribute
	{
		private EMREGSYSMODEL _EMRegSysVersion;

		public   AssemblyEMRegSysVersionAttribute(EMREGSYSMODEL version)
		{
			_EMRegSysVersion = version;
		}

		/// <summary>
		/// Gets the EMRegSysVersion
		/// </summary>
		/// <value>EMRegSysVersion</value>
		public EMREGSYSMODEL EMRegSysVersion
		{
			get 
			{ 
				return _EMRegSysVersion; 
			}
		}
	}

	[AttributeUsage(AttributeTargets.Assembly)]
	public class AssemblyHDX4VideoSitesVersionAttribute :Attribute
	{
		private HDX4VIDEOSITESVERSION _HDX4VideoSitesVersion;

		public AssemblyHDX4VideoSitesVersionAttribute(HDX4VIDEOSITESVERSION version)
		{
			_HDX4VideoSitesVersion = version;
		}

		/// <summary>
		/// Gets the HDX4VideoSitesVersion
		/// </summary>
		/// <value>HDX4VideoSitesVersion</value>
		public HDX4VIDEOSITESVERSION HDX4VideoSitesVersion
		{
			get 
			{ 
				return _HDX4VideoSitesVersion; 
			}
		}

	}

	[AttributeUsage(AttributeTargets.Assembly)]
	public class AssemblyUpdateProfilesAttribute :Attribute
	{
		private bool _bUpdateProfiles;

		public AssemblyUpdateProfilesAttribute(bool bUpdateProfiles)
		{
			_bUpdateProfiles = bUpdateProfiles;
		}

		/// <summary>
		/// Gets the UpdateProfiles flag
		/// </summary>
		/// <value>UpdateProfiles</value>
		public bool UpdateProfiles
		{
			get 
			{ 
				return _bUpdateProfiles; 
			}
		}
	}
}

namespace Ralbevel.ApplicationUtils
{
	/// <summary>
	/// The settings layouts that AppHelper can use for the registry key and data folder of the product.
	/// </summary>
	public enum USE_FEATURES
	{
		USE_PRODUCTID_FOR_SETTINGS,					// <Title>_<AssemblyDescription>
		USE_PRODUCTCODE_FOR_SETTINGS				// <Title>_<SetupUpgradeCode>
	}

	[AttributeUsage(AttributeTargets.Assembly)]
	public class AssemblyUseFeaturesAttribute :Attribute
	{
		private USE_FEATURES[] _UseFeatures;

		public AssemblyUseFeaturesAttribute(params USE_FEATURES[] features)
		{
			_UseFeatures = features;
		}

		/// <summary>
		/// Gets the features
		/// </summary>
		/// <value>UseFeatures</value>
		public USE_FEATURES[] UseFeatures
		{
			get 
			{ 
				return _UseFeatures; 
			}
		}
	}

	[AttributeUsage(AttributeTargets.Assembly)]
	public class AssemblySetupUpgradeCode :Attribute
	{
		private string _SetupUpgradeCode;

		public AssemblySetupUpgradeCode(string setupUpgradeCode)
		{
			_SetupUpgradeCode = setupUpgradeCode;
		}

		/// <summary>
		/// Gets the upgrade code of the setup
		/// </summary>
		/// <value>SetupUpgradeCode</value>
		public string SetupUpgradeCode
		{
			get 
			{ 
				return _SetupUpgradeCode; 
			}
		}
	}

	[AttributeUsage(AttributeTargets.Assembly)]
	public class AssemblyEMRegSysFreeDemoDays :Attribute
	{
		private int _EMRegSysFreeDemoDays;

		public AssemblyEMRegSysFreeDemoDays(int days)
		{
			_EMRegSysFreeDemoDays = days;
		}

		/// <summary>
		/// Gets the number of demo days during the unregistered phase
		/// </summary>
		/// <value>EMRegSysFreeDemoDays</value>
		public int EMRegSysFreeDemoDays
		{
			get 
			{ 
				return _EMRegSysFreeDemoDays; 
			}
		}
	}

	[AttributeUsage(AttributeTargets.Assembly)]
	public class AssemblyEMRegSysRegisteredDemoDays :Attribute
	{
		private int _EMRegSysRegisteredDemoDays;

		public AssemblyEMRegSysRegisteredDemoDays(int days)
		{
			_EMRegSysRegisteredDemoDays = days;
		}

		/// <summary>
		/// Gets the number of demo days during the registered demo phase
		/// </summary>
		/// <value>EMRegSysRegisteredDemoDays</value>
		public int EMRegSysRegisteredDemoDays
		{
			get 
			{ 
				return _EMRegSysRegisteredDemoDays; 
			}
		}
	}
}
