namespace ImageViewModels
{
    internal partial class ImagesViewModel : BaseViewModel
	{
		public object JFAOFCGEALJMJPIBPEGMPBPKHHEGKAMHIFMC;
		public object EDONEJDCPLIPGIAMILEJJAALIOJNNJPHAFCA;
		public object PEKKAOIGPNBEFFIMNEPEDNMIBLMAHEBJEIAO;
		public object BBMPAJCMKBHAGMPLDKCMLDOIFJHAMNGKNONM;
		internal object BEFJICILLNPJIALHKFOHNGDMHNHFIIDCCIAC;
		public bool LNMMDNCHLDAEFIJKKLIGPBINBCDMHPMGMNCK;
		private object _jobViewModel;
		private System.Collections.ObjectModel.ObservableCollection<ImageFileItem> _images;
		private double _progress;
		private bool _isProcessing;
		private bool _isMultiProcessing;
		private bool _isSingleProcessing;
		private object _saveDir;
		private object _inputDir;
		private float _compressionRatio;
		private int _saveFileFilterIndex;
		private object _saveFileFilter;
		private int _openFileFilterIndex;
		private object _openFileFilter;
		private object _openFileFilterDirectory;
		private uint _thumbnailSize;
		private object KCLFOEEFKMOCADIAAMBBHGKADODHLGGKBDNJ;
		private LORRONIX.ImageProcessor2.Interop.ImageFileFormat LEJHOCGNBEJFGNLJMDAAIAJLOHNGCNHMBCHB;
		private bool HMOEMAGKFFHAPHDPADHMAALMAFOBLADBCGMI;
		private object JDFDDDHGEFHBPCFKMMEECCCLCJPDDDGANCKM;
		private bool NABBEEMGDJGPHNAPOHJKBLMIINPPOBAOFEGE;
		private object PHJAEDBOFIPMHANDNCFOFDONGKNDGMMNALOG;
		private object LKGFFOFJPALPCELGFCIIPNBHFAKKJBFNKNKK;
		private object DFJDIDCDCALMFIDFPGMIALHOIBGFCFMGHLJI;
		private object JKKLNKANOJLKBMKPMIONMICNGFNPLJPGKDOJ;
		private object AKEOKJBFBJGEMFCJOOEEGCCFANKIHJLEEODN;
		private object MEMKDBKLNCMDMFIAIHKPAHIAMPCKMKOGAKGM;
		private object JLNEJKPMNJKGJNKHICENAFLBNLLACLHILKMK;
		private object OJLKAMIOHANFDMEIPNALPPLBBEINDKEBHJFN;
		private ImagesViewModel.MessageBoxEventHandler MGMLJBPMODDFDNGIAHMPODJNKGEGODDGCHDN;
		private ImagesViewModel.DirectoryChangedEventHandler DNBGPGPAOJHEDGFPKPFAJPGMBHOACBFFEMHD;
		private ImagesViewModel.DirectoryChangedEventHandler MBJCLJKBAOOJPNFHJHNFBGLLOCOAKPGMNLIE;
		private ImagesViewModel.LoadingEventHandler FDBNHOMDNIMPNELDEFPAAAJJCECODJPMOGCB;
		private ImagesViewModel.BatchItemEventHandler MIDGBMLABEHMGNGCALDHDMEBCIGJBJDMIBBG;
		private ImagesViewModel.BatchApproveEventHandler DGJPENLFHAFPGJIPKDGANMNALNGKOKEMFIOL;
		private ImagesViewModel.ApproveSavingEventHandler KCMKGPKNAHNJKFDKFHONCLLNPDMIDBAOFPLJ;
		private ImagesViewModel.BatchProgressEventHandler EBJMIDBBLKAPIAEAOJKJMKECACFNJJNMHPPI;
		private ImagesViewModel.BatchOverallProgressEventHandler ALENEBDEIJEADNIKDHHBAFKKPGOMNGAGDAAL;
		private ImagesViewModel.BatchEventHandler FMFKBENACEOONOPOOKOHOEIDGOGLEKAJHIDO;
		private ImagesViewModel.BatchEventHandler HPBPMDCKJFMBFAEDEGPIDNNJOHGCHAPPELPM;
		private ImagesViewModel.BatchErrorEventHandler OGJNANLCNHPCIKKLJAHLPLLIHIPOAEKBGMDO;
		private ImagesViewModel.LoadingEventHandler NFKPOIMNLNJDCDFNBMGCEECCDLFCOENOPGNL;
		private ImagesViewModel.LoadingEventHandler EFMIGBFBMKELECELLILBFLBMFHLJPPJLNAHI;
		private ImagesViewModel.ProgressEventHandler ABNKPKJEHBBPIDIEKPBBNGGENJHKNNKBHOGH;
		private ImagesViewModel.LoadingEventHandler LDJBKOHBBGGPPGBOHAMKAHCADBFNJLECMEJP;
		private ImagesViewModel.LoadingEventHandler CHPKBGIPABNGOBBOLDNDNFMEHKCKPPAJAAFA;
		private ImagesViewModel.ProgressEventHandler BIFDNBHMHHFDGJKIONEJJDDNAPKEHCOJGHLA;
		private ImagesViewModel.LoadingEventHandler PENOAFCKFKIKAACAAIAECJAEBIKHBFGHCFJC;
		private ImagesViewModel.LoadingEventHandler DGLMNKNFEOCILHGIBBJENGJBIHHGFIJBIJPP;
		private ImagesViewModel.ProgressEventHandler DPLGAJJBMJLPJAKBFFNOEAAEFIGEFEBEDECL;
		private ImagesViewModel.ImagesEventHandler FKCBCAPMHMFGBLKDCFMMAEFGLJEEMCDAHIMH;
		private ImagesViewModel.ImagesProcessedEventHandler GIPCIGPPJAHAJPAOBFLENHJEBCDPBGLECHNC;
		private ImagesViewModel.ImagesEventHandler DAGENLLNGHAFAEBDJAMLJLLJFICHJCMECHOB;
		private ImagesViewModel.ImagesEventHandler LAMMCANJENBNBNLCKIAIAEMHGOMJMBIOMEBB;
		private ImagesViewModel.ExtractionProgressEventHandler JENPDOIPAHMFCPPLPJEGEDHFABNMCEKJHMFG;
		private ImagesViewModel.ErrorEventHandler ICDIDPGOKIFBKLIEDFADGKLGLOPCBPHJNFBI;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal LORRONIX.ImageProcessor2.CancelableOperation OGDPFJFBMFADJKFDDLDOPODMHGKAIGJGNBAA()
		{
			return (LORRONIX.ImageProcessor2.CancelableOperation)BEFJICILLNPJIALHKFOHNGDMHNHFIIDCCIAC;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void HGKMGLCIGENNNCEKNIOLAPGOGGIKDOFFECIH(
			LORRONIX.ImageProcessor2.CancelableOperation e)
		{
			this.BEFJICILLNPJIALHKFOHNGDMHNHFIIDCCIAC = e;
			if (this.BEFJICILLNPJIALHKFOHNGDMHNHFIIDCCIAC == null)
			{
				this.IsSingleProcessing = false;
			}
			else
			{
				this.IsSingleProcessing = true;
			}
			AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL();
		}
		
		public ImageJobViewModel JobViewModel
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (ImageJobViewModel)_jobViewModel;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._jobViewModel = value;
				base.OnPropertyChanged(nameof(JobViewModel));
			}
		}
		
		public System.Collections.ObjectModel.ObservableCollection<ImageFileItem> Images
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._images;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._images = value;
				OnPropertyChanged(nameof(Images));
			}
		}
		
		public double Progress
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._progress;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._progress = value;
				OnPropertyChanged(nameof(Progress));
			}
		}
		
		public bool IsProcessing
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._isProcessing;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._isProcessing = value;
				OnPropertyChanged(nameof(IsProcessing));
				AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL();
			}
		}
		
		public bool IsMultiProcessing
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._isMultiProcessing;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._isMultiProcessing = value;
				OnPropertyChanged(nameof(IsMultiProcessing));
				AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL();
				this.IsProcessing = value;
			}
		}
		
		public bool IsSingleProcessing
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._isSingleProcessing;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._isSingleProcessing = value;
				this.Progress = 0.0;
				OnPropertyChanged(nameof(IsSingleProcessing));
				AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL();
				this.IsProcessing = value;
			}
		}
		
		public string SaveDir
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (string)this._saveDir;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._saveDir = value;
				IIONLBDHPCODFLGGHAPDKONNBJJFNLPKIAJN((string)this._saveDir);
				OnPropertyChanged(nameof(SaveDir));
			}
		}
		
		public string InputDir
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (string)this._inputDir;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._inputDir = value;
				FNEOPGIPNPIMNJFOEDJBLMPDGAJJHNHMDJCB((string)this._inputDir);
				OnPropertyChanged(nameof(InputDir));
			}
		}
		
		public float CompressionRatio
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._compressionRatio;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._compressionRatio = value;
				OnPropertyChanged(nameof(CompressionRatio));
			}
		}
		
		public int SaveFileFilterIndex
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._saveFileFilterIndex;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._saveFileFilterIndex = value;
				OnPropertyChanged(nameof(SaveFileFilterIndex));
			}
		}
		
		public string SaveFileFilter
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (string)this._saveFileFilter;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._saveFileFilter = value;
				OnPropertyChanged(nameof(SaveFileFilter));
			}
		}
		
		public int OpenFileFilterIndex
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._openFileFilterIndex;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._openFileFilterIndex = value;
				OnPropertyChanged(nameof(OpenFileFilterIndex));
			}
		}
		
		public string OpenFileFilter
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (string)this._openFileFilter;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._openFileFilter = value;
				OnPropertyChanged(nameof(OpenFileFilter));
			}
		}
		
		public string OpenFileFilterDirectory
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (string)this._openFileFilterDirectory;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._openFileFilterDirectory = value;
				OnPropertyChanged(nameof(OpenFileFilterDirectory));
			}
		}
		
		public uint ThumbnailSize
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._thumbnailSize;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this._thumbnailSize = value;
				OnPropertyChanged(nameof(ThumbnailSize));
			}
		}
	}
}
