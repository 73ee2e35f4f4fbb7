/*
 * Exception that tags its message with an ErrorType, so handlers can branch on the kind of
 * failure, such as a proxy refusal.
 */
using System;

namespace TELRAVIK.UpdateWizard.Common
{
    public class UpdateServiceException : Exception
    {
        public UpdateServiceException(ErrorType errorType, string message, bool recoverable)
            : base(message)
        {
            ErrorType = errorType;
        }

        public ErrorType ErrorType { get; private set; }
    }
}
