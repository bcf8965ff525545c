/*
 * Connects a single IExceptionHandler to five process-wide exception sources and creates the
 * default handler around a callback. Because each subscription uses +=, calling
 * SetupExceptionHandling twice delivers every exception to the handler twice.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using AbBugReporter.Interfaces;
using AbLog.Commons.Interfaces;

namespace AbDefault
{
    public class AbBugReporterDefault
    {
        public delegate void ShowBugReporter(Exception exception);

        public static void SetupExceptionHandling(System.Windows.Application application, IExceptionHandler handler)
        {
            //Setup exception handling
            AppDomain.CurrentDomain.UnhandledException += handler.CurrentDomain_UnhandledException;
            application.Dispatcher.UnhandledException += handler.Dispatcher_UnhandledException;
            TaskScheduler.UnobservedTaskException += handler.TaskScheduler_UnobservedTaskException;
            System.Windows.Forms.Application.ThreadException += handler.Application_ThreadException;
            // FirstChanceException is raised for every thrown exception, including ones caught
            // later, so the handler also sees exceptions that the code handles itself.
            AppDomain.CurrentDomain.FirstChanceException += handler.CurrentDomainOnFirstChanceException;
        }

        public static IExceptionHandler GetDefaultExceptionHandler(ShowBugReporter action, IAbLog logger = null)
        {
            return new Model.DefaultExceptionHandler(action, logger);
            
        }
    }
}
