/*
 * Reports an exception by being constructed: writes it to the trace and the product log and shows
 * it in a message box. A missing component also names what the user can do.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Ralbevel.ApplicationUtils;

namespace Ralbevel.Exceptions
{
    public class EMExceptionReporter
    {
        public EMExceptionReporter(Exception exception)
        {
            if (exception == null)
                return;
            Trace.WriteLine(exception.ToString(), "Ralbevel.Exceptions.EMExceptionReporter");
            string title = "Error";
            try
            {
                AppHelper.Instance.Tracer?.TraceEvent(TraceEventType.Critical, (int)ErrorCodesSourceManager.General, exception.ToString());
                title = AppHelper.Instance.ProductTitle ?? title;
            }
            catch (Exception)
            {
                // The log itself may be what failed (AppHelper not created); the message box still shows.
            }
            string message = exception.Message;
            MissingComponentException missing = exception.GetBaseException() as MissingComponentException;
            if (missing != null)
            {
                message = missing.Action == ActionType.OfferRepairAndOrUpdateFromBugreport
                    ? string.Format("{0}\n\nPlease repair or update the installation.", missing.Message)
                    : string.Format("{0}\n\nPlease reinstall the program.", missing.Message);
            }
            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
