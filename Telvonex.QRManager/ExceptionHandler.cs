/*
 * Runs a delegate and sends any exception it throws to the application tracker instead of letting
 * it propagate, so the caller carries on after a failure.
 */
using Telvonex.ApplicationTracking;
using System;

namespace Telvonex.QRManager
{
    public class ExceptionHandler
    {
        /// <summary>
        /// exceptionText defaults to empty and becomes the tracked description.
        /// </summary>
        public static void TryCatch(Action method, string exceptionText = "")
        {
            try
            {
                method.Invoke();
            }
            catch (Exception e)
            {
                TrackerFactory.Instance.TrackException(e, exceptionText, null, null);
            }
        }

        public static void TryCatchLog(Action method, string description)
        {
            try
            {
                method.Invoke();
            }
            catch (Exception e)
            {
                TrackerFactory.Instance.TrackException(e, description, null, null);
            }
        }
    }
}
