/*
 * Extension methods on Exception: one tests whether an exception's runtime type is in a fixed
 * critical set, the other lazily flattens an exception and all nested inner exceptions into one
 * sequence.
 */
namespace Recar2
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    internal static class ExceptionExtensions
    {
        /// <summary>
        /// Определяет, является ли исключение критическим
        /// </summary>
        /// <param name="exception">
        /// Исключение
        /// </param>
        /// <returns>
        /// Признак критического исключения
        /// </returns>
        public static bool IsCritical(this Exception exception)
        {
            // A null exception gives false; because "is" also matches derived types, subclasses of
            // these types count as critical too.
            return
                exception != null &&
                ((exception is NullReferenceException) ||
                 (exception is StackOverflowException) ||
                 (exception is OutOfMemoryException) ||
                 (exception is ThreadAbortException) ||
                 (exception is IndexOutOfRangeException) ||
                 (exception is AccessViolationException));
        }

        /// <summary>
        /// Обходит объект в поисках внутренних исключений (и их исключений - рекурсивно)
        /// </summary>
        /// <param name="exception">Исключение</param>
        /// <returns>Таблица внутренних исключений</returns>
        public static IEnumerable<Exception> AsEnumerable(this Exception exception)
        {
            while (exception != null)
            {
                // Each exception is yielded before its inner ones, so the outer exception always
                // comes first.
                yield return exception;
                var aggregator = exception as AggregateException;

                if (aggregator != null)
                {
                    // Each aggregated child is walked depth-first by recursion, in InnerExceptions
                    // order.
                    foreach (var exc in aggregator.InnerExceptions)
                    foreach (var e in AsEnumerable(exc))
                        yield return e;
                    // Stops here because an AggregateException's InnerException is the first of
                    // its InnerExceptions, which was already yielded above.
                    break;
                }
                else
                {
                    exception = exception.InnerException;
                }
            }
        }
    }
}
