/*
 * A WebClient that makes FTP transfers use active mode by turning off passive mode on each
 * FtpWebRequest it creates; other addresses fall back to the base request.
 */
using System.Net;
using System;
using System.Windows;
using System.Runtime.CompilerServices;

namespace UpdateLibrary.Web
{
  internal partial class ActiveFtpWebClient : WebClient
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override WebRequest GetWebRequest(Uri address)
    {
      try
      {
        FtpWebRequest ftpWebRequest = (FtpWebRequest) base.GetWebRequest(address);
        ftpWebRequest.UsePassive = false;
        return ftpWebRequest;
      }
      catch
      {
        // For non-FTP addresses the cast above fails, so the base class builds a second request,
        // which is returned as an HttpWebRequest.
        return (HttpWebRequest) base.GetWebRequest(address);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ActiveFtpWebClient()
    {
      InitializeRuntime();
      InitializeInstance(this);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void InitializeRuntime()
    {
      GIKFNJHBAJEAMHFHOLFIENCBONEGMKKDOHGO.DCJGEECJNPHHHAMBFLFCJNJPDHPNEJNNKOCA.BGFDDGBFGNPHPAOAOOAPAABMPBCPOONJFMAP();
    }
  }
}
