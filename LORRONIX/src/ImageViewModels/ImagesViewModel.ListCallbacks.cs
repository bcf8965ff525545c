using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;
using LORRONIX.ImageProcessor2.Interop;

namespace HODCEIFGCGLECNHFOBMIAKGLCGLCCMFGDGEF
{
  internal partial class MCBAPPBFJDFBKKDEECLBANHIMNPCDMNIBNGK : DAJDMGELEPLJOCCJPGNNGDGHAACLINOBDIKA
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddImagesProcessedHandler(NGOBMMGNDNOIBGCNACJCJDKNEGNJIJMANEPM e)
    {
      NGOBMMGNDNOIBGCNACJCJDKNEGNJIJMANEPM current = this.GIPCIGPPJAHAJPAOBFLENHJEBCDPBGLECHNC;
      NGOBMMGNDNOIBGCNACJCJDKNEGNJIJMANEPM comparand;
      do
      {
        comparand = current;
        NGOBMMGNDNOIBGCNACJCJDKNEGNJIJMANEPM combined = (NGOBMMGNDNOIBGCNACJCJDKNEGNJIJMANEPM) kk((object) comparand, (object) e);
        current = Interlocked.CompareExchange<NGOBMMGNDNOIBGCNACJCJDKNEGNJIJMANEPM>(ref this.GIPCIGPPJAHAJPAOBFLENHJEBCDPBGLECHNC, combined, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnImagesProcessed(IList<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN> e)
    {
      NGOBMMGNDNOIBGCNACJCJDKNEGNJIJMANEPM imagesProcessed = this.GIPCIGPPJAHAJPAOBFLENHJEBCDPBGLECHNC;
      if (imagesProcessed == null)
        return;
      imagesProcessed((object) this, e);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveProcessingFinishedHandler(DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC e)
    {
      DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC current = this.DAGENLLNGHAFAEBDJAMLJLLJFICHJCMECHOB;
      DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC comparand;
      do
      {
        comparand = current;
        DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC remaining = (DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC) kj((object) comparand, (object) e);
        current = Interlocked.CompareExchange<DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC>(ref this.DAGENLLNGHAFAEBDJAMLJLLJFICHJCMECHOB, remaining, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddProcessingFinishedHandler(DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC e)
    {
      DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC current = this.DAGENLLNGHAFAEBDJAMLJLLJFICHJCMECHOB;
      DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC comparand;
      do
      {
        comparand = current;
        DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC combined = (DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC) kk((object) comparand, (object) e);
        current = Interlocked.CompareExchange<DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC>(ref this.DAGENLLNGHAFAEBDJAMLJLLJFICHJCMECHOB, combined, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnProcessingFinished(IList<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN> e)
    {
      DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC processingFinished = this.DAGENLLNGHAFAEBDJAMLJLLJFICHJCMECHOB;
      if (processingFinished == null)
        return;
      processingFinished((object) this, e);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveProcessingAsyncFinishedHandler(DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC e)
    {
      DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC current = this.LAMMCANJENBNBNLCKIAIAEMHGOMJMBIOMEBB;
      DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC comparand;
      do
      {
        comparand = current;
        DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC remaining = (DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC) kj((object) comparand, (object) e);
        current = Interlocked.CompareExchange<DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC>(ref this.LAMMCANJENBNBNLCKIAIAEMHGOMJMBIOMEBB, remaining, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddProcessingAsyncFinishedHandler(DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC e)
    {
      DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC current = this.LAMMCANJENBNBNLCKIAIAEMHGOMJMBIOMEBB;
      DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC comparand;
      do
      {
        comparand = current;
        DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC combined = (DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC) kk((object) comparand, (object) e);
        current = Interlocked.CompareExchange<DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC>(ref this.LAMMCANJENBNBNLCKIAIAEMHGOMJMBIOMEBB, combined, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnProcessingAsyncFinished(IList<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN> e)
    {
      DFHKLBBPOENOBCBKLECPHLLALPACKJKJNEDC eventHandler = this.LAMMCANJENBNBNLCKIAIAEMHGOMJMBIOMEBB;
      if (eventHandler == null)
        return;
      eventHandler((object) this, e);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveProgressChangedHandler(IOLNEJIMCAPPEKCNIKLKGCCDAFILABPEBMBH e)
    {
      IOLNEJIMCAPPEKCNIKLKGCCDAFILABPEBMBH current = this.JENPDOIPAHMFCPPLPJEGEDHFABNMCEKJHMFG;
      IOLNEJIMCAPPEKCNIKLKGCCDAFILABPEBMBH comparand;
      do
      {
        comparand = current;
        IOLNEJIMCAPPEKCNIKLKGCCDAFILABPEBMBH remaining = (IOLNEJIMCAPPEKCNIKLKGCCDAFILABPEBMBH) kj((object) comparand, (object) e);
        current = Interlocked.CompareExchange<IOLNEJIMCAPPEKCNIKLKGCCDAFILABPEBMBH>(ref this.JENPDOIPAHMFCPPLPJEGEDHFABNMCEKJHMFG, remaining, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddProgressChangedHandler(IOLNEJIMCAPPEKCNIKLKGCCDAFILABPEBMBH e)
    {
      IOLNEJIMCAPPEKCNIKLKGCCDAFILABPEBMBH current = this.JENPDOIPAHMFCPPLPJEGEDHFABNMCEKJHMFG;
      IOLNEJIMCAPPEKCNIKLKGCCDAFILABPEBMBH comparand;
      do
      {
        comparand = current;
        IOLNEJIMCAPPEKCNIKLKGCCDAFILABPEBMBH combined = (IOLNEJIMCAPPEKCNIKLKGCCDAFILABPEBMBH) kk((object) comparand, (object) e);
        current = Interlocked.CompareExchange<IOLNEJIMCAPPEKCNIKLKGCCDAFILABPEBMBH>(ref this.JENPDOIPAHMFCPPLPJEGEDHFABNMCEKJHMFG, combined, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnProgressChanged(MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN e, float i)
    {
      f closure = new f();
      closure.imageViewModel = e;
      if (!this.Images.Contains(closure.imageViewModel) && Enumerable.Count<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN>(Enumerable.Where<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN>((IEnumerable<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN>) this.Images, new Func<MCEMJEHIFECJPHAGEHEHAGNCKEIPMCNJEEGN, bool>(closure.cj))) == 0)
      {
        this.Images.Add(closure.imageViewModel);
        AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL((object) this, AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(2792));
      }
      if (this.JENPDOIPAHMFCPPLPJEGEDHFABNMCEKJHMFG == null)
        return;
      kr((object) this.JENPDOIPAHMFCPPLPJEGEDHFABNMCEKJHMFG, (object) this, (object) closure.imageViewModel, i);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveProcessingErrorHandler(PMEDEHADHNNJMLGCFKEAKBEGAGPIMLACALCH e)
    {
      PMEDEHADHNNJMLGCFKEAKBEGAGPIMLACALCH current = this.ICDIDPGOKIFBKLIEDFADGKLGLOPCBPHJNFBI;
      PMEDEHADHNNJMLGCFKEAKBEGAGPIMLACALCH comparand;
      do
      {
        comparand = current;
        PMEDEHADHNNJMLGCFKEAKBEGAGPIMLACALCH remaining = (PMEDEHADHNNJMLGCFKEAKBEGAGPIMLACALCH) kj((object) comparand, (object) e);
        current = Interlocked.CompareExchange<PMEDEHADHNNJMLGCFKEAKBEGAGPIMLACALCH>(ref this.ICDIDPGOKIFBKLIEDFADGKLGLOPCBPHJNFBI, remaining, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddProcessingErrorHandler(PMEDEHADHNNJMLGCFKEAKBEGAGPIMLACALCH e)
    {
      PMEDEHADHNNJMLGCFKEAKBEGAGPIMLACALCH current = this.ICDIDPGOKIFBKLIEDFADGKLGLOPCBPHJNFBI;
      PMEDEHADHNNJMLGCFKEAKBEGAGPIMLACALCH comparand;
      do
      {
        comparand = current;
        PMEDEHADHNNJMLGCFKEAKBEGAGPIMLACALCH combined = (PMEDEHADHNNJMLGCFKEAKBEGAGPIMLACALCH) kk((object) comparand, (object) e);
        current = Interlocked.CompareExchange<PMEDEHADHNNJMLGCFKEAKBEGAGPIMLACALCH>(ref this.ICDIDPGOKIFBKLIEDFADGKLGLOPCBPHJNFBI, combined, comparand);
      }
      while ((object) current != (object) comparand);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnProcessingError(DPNCENLHHGLHEAKLFBOGEGHJAGCCPHDBPGPK e, LORRONIX.ImageProcessor2.SafeDispatcher i = null)
    {
      ResultCode code = e.HDHIPFBGOPFFFKJPLNGLHFDJEBACIBHEDBAL;
      if (code == default(ResultCode) || code == ResultCode.WarningIpp || code == ResultCode.WarningLibRaw || code == ResultCode.WarningMetadata)
        return;
      PMEDEHADHNNJMLGCFKEAKBEGAGPIMLACALCH processingError = this.ICDIDPGOKIFBKLIEDFADGKLGLOPCBPHJNFBI;
      if (processingError == null)
        return;
      processingError(this, e, i);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool MatchesOpenFileFilter(string e)
    {
      return kl((object) e, jo((object) new string[5]
      {
        (string) AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(4094),
        this.OpenFileFilterDirectory,
        (string) AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(4108),
        (string) jn((object) this.OpenFileFilterDirectory),
        (string) AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(4126)
      }));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void InvalidateCommands()
    {
      CommandManager.InvalidateRequerySuggested();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool AlwaysTrue() => true;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool AlwaysFalse() => false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void RunInitializer()
    {
      GIKFNJHBAJEAMHFHOLFIENCBONEGMKKDOHGO.DCJGEECJNPHHHAMBFLFCJNJPDHPNEJNNKOCA.FHAFJJHMPJEIBBCOJDDCDLBOJEFFNFHBOGMH();
    }
  }
}
