using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ImageViewModels
{
    internal partial class ImagesViewModel : BaseViewModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HDMNFGFKIAIEJJLKCHOBKNIOHLLNKAFDKEKD(LoadingEventHandler value)
        {
            LoadingEventHandler current = NFKPOIMNLNJDCDFNBMGCEECCDLFCOENOPGNL;
            LoadingEventHandler original;
            do
            {
                original = current;
                LoadingEventHandler combined = (LoadingEventHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref NFKPOIMNLNJDCDFNBMGCEECCDLFCOENOPGNL, combined, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void JAGPJCJGPKCKGJPAJDFHFMHOJCNBHCAKADJF(LoadingEventHandler value)
        {
            LoadingEventHandler current = NFKPOIMNLNJDCDFNBMGCEECCDLFCOENOPGNL;
            LoadingEventHandler original;
            do
            {
                original = current;
                LoadingEventHandler remaining = (LoadingEventHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref NFKPOIMNLNJDCDFNBMGCEECCDLFCOENOPGNL, remaining, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NNHGCKIJBLAAMCICIADHKHKAEKCPOLCOJOHG(ImageFileItem image, string text)
        {
            ImagesViewModel.d closure = new ImagesViewModel.d();
            closure.imageViewModel = image;
            if (!Images.Contains(closure.imageViewModel)
                && Images.Where(new Func<ImageFileItem, bool>(closure.ci)).Count() == 0)
            {
                Images.Add(closure.imageViewModel);
                OnPropertyChanged("");
            }
            NFKPOIMNLNJDCDFNBMGCEECCDLFCOENOPGNL(this, closure.imageViewModel, text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GJGBJJAFJKPMJJKLAJKODBMHHCDJAPODGAGD(LoadingEventHandler value)
        {
            LoadingEventHandler current = EFMIGBFBMKELECELLILBFLBMFHLJPPJLNAHI;
            LoadingEventHandler original;
            do
            {
                original = current;
                LoadingEventHandler combined = (LoadingEventHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref EFMIGBFBMKELECELLILBFLBMFHLJPPJLNAHI, combined, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void KJHBAPPEDMKLGACCMKCKJIDEEAHGMLIKNCOF(LoadingEventHandler value)
        {
            LoadingEventHandler current = EFMIGBFBMKELECELLILBFLBMFHLJPPJLNAHI;
            LoadingEventHandler original;
            do
            {
                original = current;
                LoadingEventHandler remaining = (LoadingEventHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref EFMIGBFBMKELECELLILBFLBMFHLJPPJLNAHI, remaining, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GKIKFKGBFNAMFJPIAEMDIHDOCCABMGJHLKFK(ImageFileItem image, string text)
        {
            EFMIGBFBMKELECELLILBFLBMFHLJPPJLNAHI(this, image, text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PAPLCAGNLLKNIEDABOJHLJOOCHLMEMEJDJJM(ImagesViewModel.ProgressEventHandler value)
        {
            ImagesViewModel.ProgressEventHandler current = ABNKPKJEHBBPIDIEKPBBNGGENJHKNNKBHOGH;
            ImagesViewModel.ProgressEventHandler original;
            do
            {
                original = current;
                ImagesViewModel.ProgressEventHandler combined = (ImagesViewModel.ProgressEventHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref ABNKPKJEHBBPIDIEKPBBNGGENJHKNNKBHOGH, combined, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ENHADFJJMDBPGFHNDOLDAEOCICIKMOLOAHPG(ImagesViewModel.ProgressEventHandler value)
        {
            ImagesViewModel.ProgressEventHandler current = ABNKPKJEHBBPIDIEKPBBNGGENJHKNNKBHOGH;
            ImagesViewModel.ProgressEventHandler original;
            do
            {
                original = current;
                ImagesViewModel.ProgressEventHandler remaining = (ImagesViewModel.ProgressEventHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref ABNKPKJEHBBPIDIEKPBBNGGENJHKNNKBHOGH, remaining, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CEHPNKEINHCJBPPIJBMBBNPHLADGDGDFPCOB(ImageFileItem image, float amount)
        {
            ABNKPKJEHBBPIDIEKPBBNGGENJHKNNKBHOGH(this, image, amount);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EIIPFOJBMHAMAOBLJJJGIAKFBJBCPMMLHLMK(LoadingEventHandler value)
        {
            LoadingEventHandler current = LDJBKOHBBGGPPGBOHAMKAHCADBFNJLECMEJP;
            LoadingEventHandler original;
            do
            {
                original = current;
                LoadingEventHandler combined = (LoadingEventHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref LDJBKOHBBGGPPGBOHAMKAHCADBFNJLECMEJP, combined, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EPBHKHKJPDPIGEBPMPAKKJKFEJOLKLJHCJBB(LoadingEventHandler value)
        {
            LoadingEventHandler current = LDJBKOHBBGGPPGBOHAMKAHCADBFNJLECMEJP;
            LoadingEventHandler original;
            do
            {
                original = current;
                LoadingEventHandler remaining = (LoadingEventHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref LDJBKOHBBGGPPGBOHAMKAHCADBFNJLECMEJP, remaining, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BBEANECHOMMEDMGJMJFCCCPGMJMBGIJNKGMB(ImageFileItem image, string text)
        {
            LDJBKOHBBGGPPGBOHAMKAHCADBFNJLECMEJP(this, image, text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MCHKNHEHGHONMJHGGJBCBKLJOCDLBJFILHDI(LoadingEventHandler value)
        {
            LoadingEventHandler current = CHPKBGIPABNGOBBOLDNDNFMEHKCKPPAJAAFA;
            LoadingEventHandler original;
            do
            {
                original = current;
                LoadingEventHandler combined = (LoadingEventHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref CHPKBGIPABNGOBBOLDNDNFMEHKCKPPAJAAFA, combined, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FJBOEKDHMPDHPFACPEPBJMMCDGLLPKPOCPOM(LoadingEventHandler value)
        {
            LoadingEventHandler current = CHPKBGIPABNGOBBOLDNDNFMEHKCKPPAJAAFA;
            LoadingEventHandler original;
            do
            {
                original = current;
                LoadingEventHandler remaining = (LoadingEventHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref CHPKBGIPABNGOBBOLDNDNFMEHKCKPPAJAAFA, remaining, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void IJFFKNLBEOEBAAKPNGJLNKFCDNJFMFMBIHGJ(ImageFileItem image, string text)
        {
            CHPKBGIPABNGOBBOLDNDNFMEHKCKPPAJAAFA(this, image, text);
        }
    }
}
