/*
 * Fetches notifier results from one of two registration systems on a background worker, one
 * request at a time, and shows those that qualify. The Check methods pick the notifier enum that
 * matches the model set by Initialize. RequestNotifier either starts the worker or queues the
 * type. OnDoWork reads the value from RegSys or RegSys4. OnRunWorkerCompleted shows or traces the
 * string, then starts the next queued type. A single instance is built by the static constructor.
 */
using System.Diagnostics;
using System;
using System.Windows;
using System.ComponentModel;
using Ralbevel.ApplicationUtils;
using System.Collections;
using Ralbevel.Registration.RegSys4;
using Ralbevel.Registration.RegSys;
using System.Runtime.CompilerServices;

namespace UpdateLibrary.Notifiers
{
  public partial class NotifierChecker
  {
    /// <summary>
    /// Selects the registration system in every Check method and in OnDoWork; it is set by
    /// Initialize or directly, since it is public.
    /// </summary>
    public EMREGSYSMODEL RegSysModel;
    private int firstValue;
    private int secondValue;
    private BackgroundWorker worker;
    /// <summary>
    /// Holds types requested while the worker is busy, in arrival order and without duplicates;
    /// each completed run takes one from it.
    /// </summary>
    private Queue pendingNotifiers;
    /// <summary>
    /// The only instance, built in the static constructor, because the instance constructor is
    /// private.
    /// </summary>
    public static readonly object Instance;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private NotifierChecker()
    {
      InitializeRuntime();
      this.worker = new BackgroundWorker();
      this.pendingNotifiers = new Queue();
      InitializeInstance(this);
      // The handlers are attached once here, so every run of the shared worker goes through
      // OnDoWork and then OnRunWorkerCompleted.
      this.worker.DoWork += new DoWorkEventHandler(this.OnDoWork);
      this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.OnRunWorkerCompleted);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Initialize(int firstValue, int secondValue, EMREGSYSMODEL model)
    {
      // Should run before the Check methods, since RegSysModel decides which enum they pass; it
      // always returns true.
      this.RegSysModel = model;
      this.firstValue = firstValue;
      this.secondValue = secondValue;
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CheckServiceNotifier()
    {
      // Any model other than version 4 uses the older RegSys enum.
      if (this.RegSysModel != EMREGSYSMODEL.EMRegSysModelVersion4)
        this.RequestNotifier(RegSys.NotifierType.SERVICE);
      else
        this.RequestNotifier(RegSys4.NotifierType.SERVICE);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CheckUpgradeNotifier()
    {
      if (this.RegSysModel != EMREGSYSMODEL.EMRegSysModelVersion4)
        this.RequestNotifier(RegSys.NotifierType.UPGRADE);
      else
        this.RequestNotifier(RegSys4.NotifierType.UPGRADE);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CheckPluginNotifier()
    {
      if (this.RegSysModel != EMREGSYSMODEL.EMRegSysModelVersion4)
        this.RequestNotifier(RegSys.NotifierType.PLUGIN);
      else
        this.RequestNotifier(RegSys4.NotifierType.PLUGIN);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RequestNotifier(RegSys.NotifierType notifierType)
    {
      // RunWorkerAsync throws while the worker is busy, hence the check. A type already waiting is
      // dropped, so two CheckServiceNotifier calls during one run queue it once.
      if (!this.worker.IsBusy)
        this.worker.RunWorkerAsync(notifierType);
      else if (!this.pendingNotifiers.Contains(notifierType))
        this.pendingNotifiers.Enqueue(notifierType);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RequestNotifier(RegSys4.NotifierType notifierType)
    {
      if (!this.worker.IsBusy)
        this.worker.RunWorkerAsync(notifierType);
      else if (!this.pendingNotifiers.Contains(notifierType))
        this.pendingNotifiers.Enqueue(notifierType);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDoWork(object sender, DoWorkEventArgs e)
    {
      // Runs on a worker thread; e.Argument is cast according to the current RegSysModel, so the
      // model must match the enum that was queued.
      if (this.RegSysModel == EMREGSYSMODEL.EMRegSysModelVersion4)
      {
        try
        {
          RegSys4.NotifierType notifierType = (RegSys4.NotifierType) e.Argument;
          // A type outside the three cases leaves e.Result null, which the completion handler
          // ignores.
          switch (notifierType)
          {
            case RegSys4.NotifierType.SERVICE:
              e.Result = RegSys4.Instance.GetServiceNotifier();
              break;
            case RegSys4.NotifierType.UPGRADE:
              e.Result = RegSys4.Instance.GetUpgradeNotifier();
              break;
            case RegSys4.NotifierType.PLUGIN:
              e.Result = RegSys4.Instance.GetPluginNotifier();
              break;
          }
        }
        catch (RegSys4Exception ex)
        {
          // Only RegSys4Exception is caught; any other exception ends the run and arrives in
          // OnRunWorkerCompleted as e.Error. The empty result shows nothing.
          Trace.WriteLine(ex.Message);
          e.Result = "";
        }
      }
      else
      {
        try
        {
          RegSys.NotifierType notifierType = (RegSys.NotifierType) e.Argument;
          switch (notifierType)
          {
            case RegSys.NotifierType.SERVICE:
              e.Result = RegSys.Instance.ServiceNotifierUrl;
              break;
            case RegSys.NotifierType.UPGRADE:
              e.Result = RegSys.Instance.UpgradeNotifierUrl;
              break;
            case RegSys.NotifierType.PLUGIN:
              e.Result = RegSys.Instance.PluginNotifierUrl;
              break;
          }
        }
        catch (Exception ex)
        {
          // Any exception from the older system becomes an empty result, so nothing is shown.
          Trace.WriteLine(ex.Message);
          e.Result = "";
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      if (e == null)
        return;
      // Errors are traced and count as no result; e.Result is not read in that case, because it
      // throws when Error is set.
      if (e.Error != null)
        Trace.WriteLine(e.Error.Message);
      string result = e.Error == null ? e.Result as string : null;
      if (!string.IsNullOrEmpty(result))
      {
        // Only strings that begin with one of two stored prefixes open in a WebWindow; any other
        // non-empty result is only traced.
        if (result.StartsWith(GetString(672)) || result.StartsWith(GetString(11264)))
        {
          new Ralbevel.WebServices.WebWindow().ShowDialog(result);
        }
        else
        {
          Trace.WriteLine(string.Format(GetString(18258), new object[0]), GetString(18298));
        }
      }
      // The worker is no longer busy when this handler runs, so the next queued type can start at
      // once; each completion starts at most one.
      if (this.pendingNotifiers.Count <= 0)
        return;
      this.worker.RunWorkerAsync((RegSys.NotifierType) this.pendingNotifiers.Dequeue());
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static NotifierChecker()
    {
      NotifierChecker.InitializeRuntime();
      NotifierChecker.Instance = new NotifierChecker();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void InitializeRuntime()
    {
      GIKFNJHBAJEAMHFHOLFIENCBONEGMKKDOHGO.DCJGEECJNPHHHAMBFLFCJNJPDHPNEJNNKOCA.BGFDDGBFGNPHPAOAOOAPAABMPBCPOONJFMAP();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string GetString(int id)
    {
      return (string) MDKNOLMJIHAOOGKIBPAGIKFJHEMIPPOMFLDL.OBFMIKMJHHLBMPKGNFOFNCICLKNEKPMBHPBE.DNAHBJHLODABAAGAOBNAGFHGEJPDNLFCAIFG(id);
    }
  }
}
