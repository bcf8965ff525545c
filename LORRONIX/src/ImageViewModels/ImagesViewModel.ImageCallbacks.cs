using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace HODCEIFGCGLECNHFOBMIAKGLCGLCCMFGDGEF
{
    internal partial class MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK : DAJDMGELEPLJOCCJPGNNGDGHAACLINOBDIKA
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HDMNFGFKIAIEJJLKCHOBKNIOHLLNKAFDKEKD(DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD value)
        {
            DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD current = NFKPOIMNLNJDCDFNBMGCEECCDLFCOENOPGNL;
            DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD original;
            do
            {
                original = current;
                DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD combined = (DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref NFKPOIMNLNJDCDFNBMGCEECCDLFCOENOPGNL, combined, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void JAGPJCJGPKCKGJPAJDFHFMHOJCNBHCAKADJF(DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD value)
        {
            DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD current = NFKPOIMNLNJDCDFNBMGCEECCDLFCOENOPGNL;
            DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD original;
            do
            {
                original = current;
                DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD remaining = (DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref NFKPOIMNLNJDCDFNBMGCEECCDLFCOENOPGNL, remaining, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NNHGCKIJBLAAMCICIADHKHKAEKCPOLCOJOHG(MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN image, string text)
        {
            MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.d closure = new MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.d();
            closure.imageViewModel = image;
            if (!Images.Contains(closure.imageViewModel)
                && Images.Where(new Func<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN, bool>(closure.ci)).Count() == 0)
            {
                Images.Add(closure.imageViewModel);
                OnPropertyChanged("");
            }
            NFKPOIMNLNJDCDFNBMGCEECCDLFCOENOPGNL(this, closure.imageViewModel, text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GJGBJJAFJKPMJJKLAJKODBMHHCDJAPODGAGD(DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD value)
        {
            DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD current = EFMIGBFBMKELECELLILBFLBMFHLJPPJLNAHI;
            DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD original;
            do
            {
                original = current;
                DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD combined = (DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref EFMIGBFBMKELECELLILBFLBMFHLJPPJLNAHI, combined, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void KJHBAPPEDMKLGACCMKCKJIDEEAHGMLIKNCOF(DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD value)
        {
            DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD current = EFMIGBFBMKELECELLILBFLBMFHLJPPJLNAHI;
            DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD original;
            do
            {
                original = current;
                DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD remaining = (DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref EFMIGBFBMKELECELLILBFLBMFHLJPPJLNAHI, remaining, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GKIKFKGBFNAMFJPIAEMDIHDOCCABMGJHLKFK(MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN image, string text)
        {
            EFMIGBFBMKELECELLILBFLBMFHLJPPJLNAHI(this, image, text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PAPLCAGNLLKNIEDABOJHLJOOCHLMEMEJDJJM(MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KMFCGHDCALIGLENHJHLJACLKIFLODAFLJLJM value)
        {
            MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KMFCGHDCALIGLENHJHLJACLKIFLODAFLJLJM current = ABNKPKJEHBBPIDIEKPBBNGGENJHKNNKBHOGH;
            MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KMFCGHDCALIGLENHJHLJACLKIFLODAFLJLJM original;
            do
            {
                original = current;
                MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KMFCGHDCALIGLENHJHLJACLKIFLODAFLJLJM combined = (MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KMFCGHDCALIGLENHJHLJACLKIFLODAFLJLJM)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref ABNKPKJEHBBPIDIEKPBBNGGENJHKNNKBHOGH, combined, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ENHADFJJMDBPGFHNDOLDAEOCICIKMOLOAHPG(MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KMFCGHDCALIGLENHJHLJACLKIFLODAFLJLJM value)
        {
            MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KMFCGHDCALIGLENHJHLJACLKIFLODAFLJLJM current = ABNKPKJEHBBPIDIEKPBBNGGENJHKNNKBHOGH;
            MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KMFCGHDCALIGLENHJHLJACLKIFLODAFLJLJM original;
            do
            {
                original = current;
                MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KMFCGHDCALIGLENHJHLJACLKIFLODAFLJLJM remaining = (MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK.KMFCGHDCALIGLENHJHLJACLKIFLODAFLJLJM)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref ABNKPKJEHBBPIDIEKPBBNGGENJHKNNKBHOGH, remaining, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CEHPNKEINHCJBPPIJBMBBNPHLADGDGDFPCOB(MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN image, float amount)
        {
            ABNKPKJEHBBPIDIEKPBBNGGENJHKNNKBHOGH(this, image, amount);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EIIPFOJBMHAMAOBLJJJGIAKFBJBCPMMLHLMK(DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD value)
        {
            DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD current = LDJBKOHBBGGPPGBOHAMKAHCADBFNJLECMEJP;
            DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD original;
            do
            {
                original = current;
                DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD combined = (DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref LDJBKOHBBGGPPGBOHAMKAHCADBFNJLECMEJP, combined, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EPBHKHKJPDPIGEBPMPAKKJKFEJOLKLJHCJBB(DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD value)
        {
            DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD current = LDJBKOHBBGGPPGBOHAMKAHCADBFNJLECMEJP;
            DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD original;
            do
            {
                original = current;
                DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD remaining = (DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref LDJBKOHBBGGPPGBOHAMKAHCADBFNJLECMEJP, remaining, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BBEANECHOMMEDMGJMJFCCCPGMJMBGIJNKGMB(MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN image, string text)
        {
            LDJBKOHBBGGPPGBOHAMKAHCADBFNJLECMEJP(this, image, text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MCHKNHEHGHONMJHGGJBCBKLJOCDLBJFILHDI(DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD value)
        {
            DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD current = CHPKBGIPABNGOBBOLDNDNFMEHKCKPPAJAAFA;
            DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD original;
            do
            {
                original = current;
                DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD combined = (DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref CHPKBGIPABNGOBBOLDNDNFMEHKCKPPAJAAFA, combined, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FJBOEKDHMPDHPFACPEPBJMMCDGLLPKPOCPOM(DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD value)
        {
            DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD current = CHPKBGIPABNGOBBOLDNDNFMEHKCKPPAJAAFA;
            DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD original;
            do
            {
                original = current;
                DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD remaining = (DPONNKIAEPGIAFOPKDELGPLJANBMEAOPBDPD)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref CHPKBGIPABNGOBBOLDNDNFMEHKCKPPAJAAFA, remaining, original);
            }
            while ((object)current != (object)original);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void IJFFKNLBEOEBAAKPNGJLNKFCDNJFMFMBIHGJ(MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN image, string text)
        {
            CHPKBGIPABNGOBBOLDNDNFMEHKCKPPAJAAFA(this, image, text);
        }
    }
}
