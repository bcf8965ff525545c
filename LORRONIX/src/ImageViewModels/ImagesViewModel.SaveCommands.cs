using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Ralbevel.ApplicationUtils;
using LORRONIX.ImageProcessor2.Interop;
using IP2;
using IP2.Helper;
using IP2Business;
using IP2ViewModel.EventArgs;
using IP2ViewModel.IP2Command;
using Microsoft.Win32;

namespace ImageViewModels
{
    internal partial class ImagesViewModel : BaseViewModel
	{
		public string CurrentXmlProfile
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (string)this.KCLFOEEFKMOCADIAAMBBHGKADODHLGGKBDNJ;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.KCLFOEEFKMOCADIAAMBBHGKADODHLGGKBDNJ = value;
				this.NotifyPropertyChanged("CurrentXmlProfile");
			}
		}
		public LORRONIX.ImageProcessor2.Interop.ImageFileFormat TargetFileFormat
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.LEJHOCGNBEJFGNLJMDAAIAJLOHNGCNHMBCHB;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.LEJHOCGNBEJFGNLJMDAAIAJLOHNGCNHMBCHB = value;
				this.NotifyPropertyChanged("TargetFileFormat");
				this.NotifyPropertyChanged("TargetFileFormatString");
			}
		}
		public bool PreventEnteringFromSleep
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.HMOEMAGKFFHAPHDPADHMAALMAFOBLADBCGMI;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.HMOEMAGKFFHAPHDPADHMAALMAFOBLADBCGMI = value;
				this.NotifyPropertyChanged("PreventEnteringFromSleep");
			}
		}
		public string TargetFileFormatString
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				switch (this.TargetFileFormat)
				{
				case LORRONIX.ImageProcessor2.Interop.ImageFileFormat.Png:
					return "PNG";
				case LORRONIX.ImageProcessor2.Interop.ImageFileFormat.Jpeg:
					return "JPG";
				case LORRONIX.ImageProcessor2.Interop.ImageFileFormat.Bmp:
					return "BMP";
				case LORRONIX.ImageProcessor2.Interop.ImageFileFormat.Gif:
					return "GIF";
				case LORRONIX.ImageProcessor2.Interop.ImageFileFormat.Tiff:
					return "TIF";
				case LORRONIX.ImageProcessor2.Interop.ImageFileFormat.Jpeg_xr:
					return "JXR";
				}
				return null;
			}
		}
		public ImageFileItem CurrentImage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (ImageFileItem)this.JDFDDDHGEFHBPCFKMMEECCCLCJPDDDGANCKM;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				if (this.JDFDDDHGEFHBPCFKMMEECCCLCJPDDDGANCKM != null && this.BEFJICILLNPJIALHKFOHNGDMHNHFIIDCCIAC != (object)value)
				{
					jq(this.JDFDDDHGEFHBPCFKMMEECCCLCJPDDDGANCKM, null);
					jr(this.JDFDDDHGEFHBPCFKMMEECCCLCJPDDDGANCKM, null);
					js(this.JDFDDDHGEFHBPCFKMMEECCCLCJPDDDGANCKM, null);
					jt(this.JDFDDDHGEFHBPCFKMMEECCCLCJPDDDGANCKM, null);
					ju(this.JDFDDDHGEFHBPCFKMMEECCCLCJPDDDGANCKM, null);
				}
				this.JDFDDDHGEFHBPCFKMMEECCCLCJPDDDGANCKM = value;
				this.NotifyPropertyChanged("CurrentImage");
				AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL();
				if (this.JDFDDDHGEFHBPCFKMMEECCCLCJPDDDGANCKM != null)
				{
					ImageFileItem image = (ImageFileItem)this.JDFDDDHGEFHBPCFKMMEECCCLCJPDDDGANCKM;
					this.FDBNHOMDNIMPNELDEFPAAAJJCECODJPMOGCB?.Invoke(this, image, image.JPBJEHCMNFLJALIDOFHHPBJDLNHFCEECMOEK);
				}
			}
		}
		public bool LoadThumbnails
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.NABBEEMGDJGPHNAPOHJKBLMIINPPOBAOFEGE;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.NABBEEMGDJGPHNAPOHJKBLMIINPPOBAOFEGE = value;
				this.NotifyPropertyChanged("LoadThumbnails");
			}
		}
		public virtual ICommand SaveFileCommand
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				if (this.PHJAEDBOFIPMHANDNCFOFDONGKNDGMMNALOG == null)
				{
					this.PHJAEDBOFIPMHANDNCFOFDONGKNDGMMNALOG = new RelayCommand(new Action<object>(this.ExecuteSaveFile), new Predicate<object>(this.CanExecuteSaveFile));
				}
				return (ICommand)this.PHJAEDBOFIPMHANDNCFOFDONGKNDGMMNALOG;
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ExecuteSaveFile(object e)
        {
            IList<ImageFileItem> images;
            IFrameJob frameJob;
            if (!Directory.Exists(this.SaveDir))
            {
                string message = "Files will be written to '" + this.SaveDir + "'";
                MessageBoxResult result = MessageBoxResult.None;
                if (this.MGMLJBPMODDFDNGIAHMPODJNKGEGODDGCHDN != null)
                {
                    result = AJCPDOHKHKBEIFCOEMHDOPKOKDFFOMBEHMCE(message, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                }
                if (result != MessageBoxResult.OK)
                {
                    return;
                }
                Directory.CreateDirectory(this.SaveDir);
            }
            frameJob = ((HDX4ImageProcessor)this.EDONEJDCPLIPGIAMILEJJAALIOJNNJPHAFCA).CreateFrameJobFromXml(this.CurrentXmlProfile, null);
            images = new List<ImageFileItem>();
            images.Add(this.CurrentImage);
            this.HGKMGLCIGENNNCEKNIOLAPGOGGIKDOFFECIH(new BatchImageProcessor(this, IP2ViewModel.IP2BatchType.SAVING, images, frameJob, new Uri(this.SaveDir), this.TargetFileFormat));
        }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool CanExecuteSaveFile(object e)
		{
			return this.OGDPFJFBMFADJKFDDLDOPODMHGKAIGJGNBAA() == null && this.CurrentImage != null;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
        public virtual ICommand MEJAJIDKINGOBBDBIBOELIEOIJMDCIJLKGAO()
        {
            if (this.LKGFFOFJPALPCELGFCIIPNBHFAKKJBFNKNKK == null)
            {
                this.LKGFFOFJPALPCELGFCIIPNBHFAKKJBFNKNKK = new RelayCommand(new Action<object>(this.ExecuteSaveFileAs), new Predicate<object>(this.CanExecuteSaveFileAs));
            }
            return (ICommand)this.LKGFFOFJPALPCELGFCIIPNBHFAKKJBFNKNKK;
        }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 		private void ExecuteSaveFileAs(object e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            if (e != null)
            {
                string directory = FileSystemUtils.GetDirectoryName(this.CurrentImage.JPBJEHCMNFLJALIDOFHHPBJDLNHFCEECMOEK);
                if (Directory.Exists(directory))
                {
                    saveFileDialog.InitialDirectory = directory;
                }
            }
            else
            {
                try
                {
                    if (!Directory.Exists(this.SaveDir))
                    {
                        this.SaveDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                    }
                }
                catch
                {
                    this.SaveDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                }
                if (Directory.Exists(this.SaveDir))
                {
                    saveFileDialog.InitialDirectory = this.SaveDir;
                }
            }
            saveFileDialog.FileName = Path.GetFileNameWithoutExtension(this.CurrentImage.JPBJEHCMNFLJALIDOFHHPBJDLNHFCEECMOEK);
            saveFileDialog.FilterIndex = this.SaveFileFilterIndex;
            try
            {
                saveFileDialog.Filter = (string)jv(ii(), "SaveFileFilter");
            }
            catch (Exception ex)
            {
                AppHelper.Instance.Log(TraceEventType.Warning, 0, ex);
                saveFileDialog.Filter = this.SaveFileFilter;
            }
            ka(saveFileDialog, it(this.CurrentImage));
            bool? flag = saveFileDialog.ShowDialog((Window)this.JFAOFCGEALJMJPIBPEGMPBPKHHEGKAMHIFMC);
            if (!flag.HasValue || !flag.Value)
            {
                return;
            }
            string fileName = saveFileDialog.FileName;
            new Uri(fileName);
            this.HGKMGLCIGENNNCEKNIOLAPGOGGIKDOFFECIH(new ImageSaver(this, this.CurrentImage, fileName));
        }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool CanExecuteSaveFileAs(object e)
		{
			return this.OGDPFJFBMFADJKFDDLDOPODMHGKAIGJGNBAA() == null && this.CurrentImage != null;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public ICommand PPHPKMKAOPJCPFEHBFGHKFENCOCJECPPIBKC()
		{
			if (this.DFJDIDCDCALMFIDFPGMIALHOIBGFCFMGHLJI == null)
			{
				this.DFJDIDCDCALMFIDFPGMIALHOIBGFCFMGHLJI = new RelayCommand(new Action<object>(this.ExecuteSaveImages), new Predicate<object>(this.CanExecuteSaveImages));
			}
			return (ICommand)this.DFJDIDCDCALMFIDFPGMIALHOIBGFCFMGHLJI;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ExecuteSaveImages(object e)
		{
			IList<ImageFileItem> images;
			IFrameJob frameJob;
			if (!Directory.Exists(this.SaveDir))
			{
				string message = "Files will be written to '" + this.SaveDir + "'";
				MessageBoxResult result = MessageBoxResult.None;
				if (this.MGMLJBPMODDFDNGIAHMPODJNKGEGODDGCHDN != null)
				{
					result = AJCPDOHKHKBEIFCOEMHDOPKOKDFFOMBEHMCE(message, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
				}
				if (result != MessageBoxResult.OK)
				{
					return;
				}
				Directory.CreateDirectory(this.SaveDir);
			}
			frameJob = ((HDX4ImageProcessor)this.EDONEJDCPLIPGIAMILEJJAALIOJNNJPHAFCA).CreateFrameJobFromXml(this.CurrentXmlProfile, null);
			images = new List<ImageFileItem>();
			foreach (ImageFileItem image in this.Images)
			{
				if (image.GGCFOEBLMBPGIDFFLLHDCDCGJHGOODIAFPMI())
				{
					images.Add(image);
				}
			}
			this.HGKMGLCIGENNNCEKNIOLAPGOGGIKDOFFECIH(new BatchImageProcessor(this, IP2ViewModel.IP2BatchType.SAVING, images, frameJob, new Uri(this.SaveDir), this.TargetFileFormat));
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool CanExecuteSaveImages(object e)
		{
			if (this.OGDPFJFBMFADJKFDDLDOPODMHGKAIGJGNBAA() != null)
			{
				return false;
			}
			if (this.Images.Count <= 0)
			{
				return false;
			}
			return Enumerable.Count(Enumerable.Where((IEnumerable<ImageFileItem>)this.Images, delegate (ImageFileItem image)
			{
				bool result;
				try
				{
					result = image.CPEKFEPLCCKICMJLMLNLDDJBKLICEJKLFHJF() > 0 && image.is_Exist;
				}
				catch (Exception ex)
				{
					AppHelper.Instance.Log(TraceEventType.Warning, 0, ex);
					result = false;
				}
				return result;
			})) > 0;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public ICommand AIHHNAILFPPLAOEFDJGKFMEGBEBPHJCPNFDJ()
		{
			if (this.JKKLNKANOJLKBMKPMIONMICNGFNPLJPGKDOJ == null)
			{
				this.JKKLNKANOJLKBMKPMIONMICNGFNPLJPGKDOJ = new RelayCommand(new Action<object>(this.PEDCNIDMKMBMCHFOCINIEFEKBHJJJDPMDLGN), new Predicate<object>(this.NCOBOFGCIJCAFFMBFNGDIFOMCBJHKDENPAGH));
			}
			return (ICommand)this.JKKLNKANOJLKBMKPMIONMICNGFNPLJPGKDOJ;
		}
	}
}
