/*
 * Thrown when a part that the program needs (a DLL, a licence engine, install.xml) is missing or
 * cannot be created. The action tells the reporter what to offer the user.
 */
using System;

namespace Ralbevel.Exceptions
{
    public enum ActionType
    {
        OfferRepairAndOrUpdateFromBugreport,
        DLL,
        Reinstall
    }

    public class MissingComponentException : Exception
    {
        public MissingComponentException(string component, ActionType action)
            : base(string.Format("Missing component: {0}", component))
        {
            Component = component;
            Action = action;
        }

        public string Component { get; private set; }

        public ActionType Action { get; private set; }
    }
}
