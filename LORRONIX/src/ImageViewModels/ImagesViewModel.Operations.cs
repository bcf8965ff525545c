using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using Ralbevel.Exceptions;
using Ralbevel.Localization;
using Ralbevel.Presentation.ViewModel;
using Ralbevel.Presentation.ViewModel.Base;
using Ralbevel.Presentation.ViewModel.Helper;
using Ralbevel.Product.Base;
using Ralbevel.Product.PhotoBoost.Base;
using LORRONIX.ImageProcessor2.Interop;

namespace HODCEIFGCGLECNHFOBMIAKGLCGLCCMFGDGEF
{
	internal partial class MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK : DAJDMGELEPLJOCCJPGNNGDGHAACLINOBDIKA
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ExecuteStop(object parameter)
		{
			if (OGDPFJFBMFADJKFDDLDOPODMHGKAIGJGNBAA() != null)
			{
				jh(OGDPFJFBMFADJKFDDLDOPODMHGKAIGJGNBAA());
			}
			if (!LNMMDNCHLDAEFIJKKLIGPBINBCDMHPMGMNCK)
			{
				LNMMDNCHLDAEFIJKKLIGPBINBCDMHPMGMNCK = true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CanExecuteStop(object parameter)
		{
			if (OGDPFJFBMFADJKFDDLDOPODMHGKAIGJGNBAA() != null || IsProcessing)
			{
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InitializeProcessor()
		{
			try
			{
				EDONEJDCPLIPGIAMILEJJAALIOJNNJPHAFCA = new HDX4ImageProcessor();
				PEKKAOIGPNBEFFIMNEPEDNMIBLMAHEBJEIAO = ji(EDONEJDCPLIPGIAMILEJJAALIOJNNJPHAFCA);
				BBMPAJCMKBHAGMPLDKCMLDOIFJHAMNGKNONM = jj(EDONEJDCPLIPGIAMILEJJAALIOJNNJPHAFCA);
			}
			catch (COMException)
			{
				throw new MissingComponentException(AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(4044), ActionType.Reinstall);
			}
			catch (Exception ex)
			{
				DPNCENLHHGLHEAKLFBOGEGHJAGCCPHDBPGPK error = default(DPNCENLHHGLHEAKLFBOGEGHJAGCCPHDBPGPK);
				error.JOOAIALNNLBIOFMHMOFBNFLCCJKGHLKCCPHK = IP2ViewModel.IP2Error.INITIALIZE_HDX4IMAGEPROCESSOR2;
				error.HDHIPFBGOPFFFKJPLNGLHFDJEBACIBHEDBAL = ResultCode.ErrorUnclassified;
				error.JNJHCNOLOOFGNNFPMPNHAEHALLAJNCKBKHOA = ex;
				DIBGCBKHGEEPMFPCAJILNPNCIMJHOACOKJHG(error, null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddImages(IList<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN> images)
		{
			if (images != null && images.Count > 0)
			{
				HGKMGLCIGENNNCEKNIOLAPGOGGIKDOFFECIH(new PEBLBCHCLFHBBGHGOFLMFNBOLAJINAJFDILD(this, images, false));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddFiles(IList<Tuple<string, string>> files)
		{
			if (files == null)
			{
				return;
			}
			IList<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN> images = new List<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN>();
			foreach (Tuple<string, string> file in files)
			{
				MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN image = new MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN();
				Uri uri = new Uri(file.Item1);
				image.File = uri;
				image.FileName = Path.GetFileName(file.Item1);
				image.FileNameWithoutExtension = Path.GetFileNameWithoutExtension(file.Item1);
				image.FileFormat = GetImageFileFormat(uri);
				if (!string.IsNullOrWhiteSpace(file.Item2))
				{
					image.RelativeFolderPath = file.Item2;
				}
				images.Add(image);
			}
			HGKMGLCIGENNNCEKNIOLAPGOGGIKDOFFECIH(new PEBLBCHCLFHBBGHGOFLMFNBOLAJINAJFDILD(this, images, true));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadImage(string path)
		{
			IList<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN> images = new List<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN>();
			MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN image = new MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN();
			Uri uri = new Uri(path);
			image.File = uri;
			image.FileName = Path.GetFileName(path);
			image.FileNameWithoutExtension = Path.GetFileNameWithoutExtension(path);
			image.FileFormat = GetImageFileFormat(uri);
			images.Add(image);
			IFrameJob frameJob = ((HDX4ImageProcessor)EDONEJDCPLIPGIAMILEJJAALIOJNNJPHAFCA).CreateFrameJobFromXml(CurrentXmlProfile, null);
			HGKMGLCIGENNNCEKNIOLAPGOGGIKDOFFECIH(new LDCIJAJGKFJICCOELGIDCHBICPFFAILIAONI(this, IP2ViewModel.IP2BatchType.LOADING, images, frameJob, new Uri(SaveDir), TargetFileFormat));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ImageFileFormat GetImageFileFormat(Uri file)
		{
			return jk(io(file));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void QueueImageTask(MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN image)
		{
			HGKMGLCIGENNNCEKNIOLAPGOGGIKDOFFECIH(new BMHLJHEJBEIABDJIKAHOPJKBLKNPFEOMHFEM(this, image));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveCurrentImage(string path)
		{
			IFrameJob frameJob;
			try
			{
				frameJob = ((HDX4ImageProcessor)EDONEJDCPLIPGIAMILEJJAALIOJNNJPHAFCA).CreateFrameJobFromXml(CurrentXmlProfile, null);
			}
			catch (Exception ex)
			{
				DPNCENLHHGLHEAKLFBOGEGHJAGCCPHDBPGPK error = default(DPNCENLHHGLHEAKLFBOGEGHJAGCCPHDBPGPK);
				error.JOOAIALNNLBIOFMHMOFBNFLCCJKGHLKCCPHK = IP2ViewModel.IP2Error.SAVING_IMAGE;
				error.HDHIPFBGOPFFFKJPLNGLHFDJEBACIBHEDBAL = ResultCode.ErrorUnclassified;
				error.JNJHCNOLOOFGNNFPMPNHAEHALLAJNCKBKHOA = ex;
				error.MBNFJBFJFPPLDPJEEHOMOFGAJLDBDFHNJGIN = CurrentImage;
				DIBGCBKHGEEPMFPCAJILNPNCIMJHOACOKJHG(error, null);
				return;
			}
			IList<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN> images = new List<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN>();
			images.Add(CurrentImage);
			HGKMGLCIGENNNCEKNIOLAPGOGGIKDOFFECIH(new HKAKEFNMKIAFEFFGDECJLMBMKHBMAMIKADNK(this, CurrentImage, path));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveImages(IList<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN> images, string folder)
		{
			if (folder == null)
			{
				folder = SaveDir;
			}
			IFrameJob frameJob;
			IList<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN> batch;
			if (!Directory.Exists(folder))
			{
				string message = string.Format(TranslationManager.Instance.GetString(MDKNOLMJIHAOOGKIBPAGIKFJHEMIPPOMFLDL.OBFMIKMJHHLBMPKGNFOFNCICLKNEKPMBHPBE.DNAHBJHLODABAAGAOBNAGFHGEJPDNLFCAIFG(3722)), folder);
				MessageBoxResult result = MessageBoxResult.None;
				if (MGMLJBPMODDFDNGIAHMPODJNKGEGODDGCHDN != null)
				{
					result = ShowMessageBox(message, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
				}
				if (result == MessageBoxResult.OK)
				{
					Directory.CreateDirectory(folder);
				}
				else
				{
					return;
				}
			}
			frameJob = ((HDX4ImageProcessor)EDONEJDCPLIPGIAMILEJJAALIOJNNJPHAFCA).CreateFrameJobFromXml(CurrentXmlProfile, null);
			batch = new List<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN>();
			foreach (MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN image in images)
			{
				batch.Add(image);
			}
			HGKMGLCIGENNNCEKNIOLAPGOGGIKDOFFECIH(new LDCIJAJGKFJICCOELGIDCHBICPFFAILIAONI(this, IP2ViewModel.IP2BatchType.SAVING, batch, frameJob, new Uri(folder), TargetFileFormat));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PreviewProfile(MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN image, string profileName)
		{
			if (CurrentImage == null)
			{
				return;
			}
			if (jl(CurrentImage) == null)
			{
				return;
			}
			string xmlProfile = AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(3236);
			xmlProfile = jp(xmlProfile, profileName);
			xmlProfile = jp(xmlProfile, AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(3380));
			IFrameJob frameJob = null;
			IImageFrame frame = null;
			try
			{
				frameJob = ((HDX4ImageProcessor)EDONEJDCPLIPGIAMILEJJAALIOJNNJPHAFCA).CreateFrameJobFromXml(xmlProfile, null);
				frame = (IImageFrame)jl(image);
			}
			catch (Exception ex)
			{
				DPNCENLHHGLHEAKLFBOGEGHJAGCCPHDBPGPK error = default(DPNCENLHHGLHEAKLFBOGEGHJAGCCPHDBPGPK);
				error.JOOAIALNNLBIOFMHMOFBNFLCCJKGHLKCCPHK = IP2ViewModel.IP2Error.EXECUTING;
				error.HDHIPFBGOPFFFKJPLNGLHFDJEBACIBHEDBAL = ResultCode.ErrorUnclassified;
				error.JNJHCNOLOOFGNNFPMPNHAEHALLAJNCKBKHOA = ex;
				error.MBNFJBFJFPPLDPJEEHOMOFGAJLDBDFHNJGIN = image;
				DIBGCBKHGEEPMFPCAJILNPNCIMJHOACOKJHG(error, null);
				return;
			}
			HGKMGLCIGENNNCEKNIOLAPGOGGIKDOFFECIH(new PPPAENECGKPCEGDPFFEMNOAGKGHMFKIFNJON(this, image, frame, frameJob, false));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyProfile(MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN image, string profileName)
		{
			if (CurrentImage == null)
			{
				return;
			}
			if (jl(CurrentImage) == null)
			{
				return;
			}
			string xmlProfile = AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(3236);
			xmlProfile = jp(xmlProfile, profileName);
			xmlProfile = jp(xmlProfile, AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(3380));
			IFrameJob frameJob = null;
			IImageFrame frame = null;
			try
			{
				frameJob = ((HDX4ImageProcessor)EDONEJDCPLIPGIAMILEJJAALIOJNNJPHAFCA).CreateFrameJobFromXml(xmlProfile, null);
				frame = (IImageFrame)jl(image);
			}
			catch (Exception ex)
			{
				DPNCENLHHGLHEAKLFBOGEGHJAGCCPHDBPGPK error = default(DPNCENLHHGLHEAKLFBOGEGHJAGCCPHDBPGPK);
				error.JOOAIALNNLBIOFMHMOFBNFLCCJKGHLKCCPHK = IP2ViewModel.IP2Error.EXECUTING;
				error.HDHIPFBGOPFFFKJPLNGLHFDJEBACIBHEDBAL = ResultCode.ErrorUnclassified;
				error.JNJHCNOLOOFGNNFPMPNHAEHALLAJNCKBKHOA = ex;
				error.MBNFJBFJFPPLDPJEEHOMOFGAJLDBDFHNJGIN = image;
				DIBGCBKHGEEPMFPCAJILNPNCIMJHOACOKJHG(error, null);
				return;
			}
			HGKMGLCIGENNNCEKNIOLAPGOGGIKDOFFECIH(new PPPAENECGKPCEGDPFFEMNOAGKGHMFKIFNJON(this, image, frame, frameJob, true));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddMessageBoxHandler(MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KIEBFHHJOEALKGEPGLHCLPKMLOAKMLLNHPGE handler)
		{
			MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KIEBFHHJOEALKGEPGLHCLPKMLOAKMLLNHPGE current = MGMLJBPMODDFDNGIAHMPODJNKGEGODDGCHDN;
			MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KIEBFHHJOEALKGEPGLHCLPKMLOAKMLLNHPGE previous;
			do
			{
				previous = current;
				MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KIEBFHHJOEALKGEPGLHCLPKMLOAKMLLNHPGE combined = (MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KIEBFHHJOEALKGEPGLHCLPKMLOAKMLLNHPGE)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange(ref MGMLJBPMODDFDNGIAHMPODJNKGEGODDGCHDN, combined, previous);
			}
			while ((object)current != (object)previous);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveMessageBoxHandler(MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KIEBFHHJOEALKGEPGLHCLPKMLOAKMLLNHPGE handler)
		{
			MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KIEBFHHJOEALKGEPGLHCLPKMLOAKMLLNHPGE current = MGMLJBPMODDFDNGIAHMPODJNKGEGODDGCHDN;
			MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KIEBFHHJOEALKGEPGLHCLPKMLOAKMLLNHPGE previous;
			do
			{
				previous = current;
				MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KIEBFHHJOEALKGEPGLHCLPKMLOAKMLLNHPGE remaining = (MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KIEBFHHJOEALKGEPGLHCLPKMLOAKMLLNHPGE)Delegate.Remove(previous, handler);
				current = Interlocked.CompareExchange(ref MGMLJBPMODDFDNGIAHMPODJNKGEGODDGCHDN, remaining, previous);
			}
			while ((object)current != (object)previous);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
		{
			if (MGMLJBPMODDFDNGIAHMPODJNKGEGODDGCHDN != null)
			{
				return MGMLJBPMODDFDNGIAHMPODJNKGEGODDGCHDN?.Invoke(this, message, buttons, icon, defaultResult, options) ?? MessageBoxResult.None;
			}
			return MessageBoxResult.None;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddNotificationHandler(MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.DBDIBFKFLGKHCJOMDFHEKMPGCCFFLLOHCOAM handler)
		{
			MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.DBDIBFKFLGKHCJOMDFHEKMPGCCFFLLOHCOAM current = DNBGPGPAOJHEDGFPKPFAJPGMBHOACBFFEMHD;
			MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.DBDIBFKFLGKHCJOMDFHEKMPGCCFFLLOHCOAM previous;
			do
			{
				previous = current;
				MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.DBDIBFKFLGKHCJOMDFHEKMPGCCFFLLOHCOAM combined = (MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.DBDIBFKFLGKHCJOMDFHEKMPGCCFFLLOHCOAM)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange(ref DNBGPGPAOJHEDGFPKPFAJPGMBHOACBFFEMHD, combined, previous);
			}
			while ((object)current != (object)previous);
		}
	}
}
