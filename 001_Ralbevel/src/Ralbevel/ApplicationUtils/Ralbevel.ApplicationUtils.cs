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
