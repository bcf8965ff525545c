/*
 * A progress handler that answers true to every progress report and warning and does nothing else.
 */
using System.Windows;
using IP2ViewModel;
using LORRONIX.ImageProcessor2.Image;
using LORRONIX.ImageProcessor2.Interop;
namespace PhotoBoost.Processing
{
  internal class QuietProgressHandler : ProgressHandlerBase
  {

    public override bool HandleProgress(float fraction)
    {
      return true;
    }

    public override bool HandleWarning(string message, ResultCode resultCode, IParamsContainer parameters)
    {
      return true;
    }

    /// <summary>
    /// C# runs the base constructor with 1 and 1000 before the runtime support is initialized here.
    /// </summary>
    public QuietProgressHandler()
      : base(1u, 1000u)
    {
      EnsureRuntimeInitialized();
    }

    internal static  void EnsureRuntimeInitialized()
    {
      RuntimeSupport.Instance.Initialize();
    }
  }
}
