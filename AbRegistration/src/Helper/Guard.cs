/*
 * Argument checks that throw ArgumentNullException with the given parameter name.
 * ValidateAppInformation checks the AppInformation first and then its Features, so a null Features
 * fails even when the object itself is present.
 */
using System;
using AbCommons.Models;

namespace AbRegistration.Helper
{
    public static class Guard
    {
        public static void ThrowIfNull(object objectToCheck, string parameterName)
        {
            if (objectToCheck == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        public static void ThrowIfNullOrWhitespace(string objectToCheck, string parameterName)
        {
            // Empty and whitespace-only strings are rejected the same way as null, still as
            // ArgumentNullException.
            if (String.IsNullOrWhiteSpace(objectToCheck))
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        public static void ValidateAppInformation(AppInformation appInformation)
        {
            ThrowIfNull(appInformation, nameof(appInformation));
            ThrowIfNull(appInformation.Features, nameof(appInformation.Features));
        }
    }
}
