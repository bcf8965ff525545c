using System;
using System.Collections.Generic;

namespace AbCommons.Helper
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// All inner exceptions, with nested aggregates flattened.
        /// </summary>
        public static IEnumerable<Exception> GetInnerExceptions(this AggregateException exception)
        {
            return exception.Flatten().InnerExceptions;
        }
    }
}
