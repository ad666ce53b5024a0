/*
 * Maps exceptions from WCF/SOAP service calls to simpler ones. The static CorrectError unwraps a
 * single-item AggregateException. It turns SOAP faults into an UnauthorizedAccessException or a
 * plain Exception carrying the fault text, and turns an HTTP 401 behind a MessageSecurityException
 * into UnauthorizedAccessException. The instance CorrectError overloads call a delegate and await
 * its task through OnError, which rethrows the corrected exception after FireEvents raises
 * Unauthorized for an UnauthorizedAccessException.
 */
using Ixnotro.Common.Utils;
using Loggers;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Threading.Tasks;
using System.Xml;

namespace Ixnotro.Common.Utils
{
    public class ExceptionCorrector
    {
        /// <summary>
        /// Raised with empty EventArgs only from the instance wrappers; the static CorrectError and
        /// the ExceptionEx extension never raise it.
        /// </summary>
        public event EventHandler Unauthorized;

        protected void OnUnauthorized()
        {
            Unauthorized?.Invoke(this, new EventArgs());
        }

        private Exception FireEvents(Exception err)
        {
            if (err is UnauthorizedAccessException)
                OnUnauthorized();

            return err;
        }
        public static Exception CorrectError(Exception error)
        {
            try
            {
                // AggregateException.InnerException is the first inner exception, so a single
                // wrapper is peeled and corrected recursively; with two or more inner exceptions
                // the aggregate is returned unchanged.
                if (error is AggregateException && ((AggregateException)error).InnerExceptions.Count == 1)
                    return CorrectError(error.InnerException);

                if (error is FaultException)
                    return ParseMessageFault(((FaultException)error).CreateMessageFault());

                if (error is MessageSecurityException)
                {
                    // Only an HTTP 401 response is mapped; any other MessageSecurityException is
                    // returned as is, and the ProtocolException branch is not tried for it.
                    if (error.InnerException is System.Net.WebException wex && wex.Response is System.Net.HttpWebResponse response && response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        return new UnauthorizedAccessException("Access is unauthorized");
                }

                else if (error is ProtocolException && error.InnerException is System.Net.WebException wex && wex.Response is System.Net.HttpWebResponse response)
                {
                    // The HTTP error body is read as a SOAP 1.2 envelope; if it is a fault it goes
                    // through ParseMessageFault, otherwise, or if reading throws (logged below),
                    // the original error is returned.
                    using (var stream = response.GetResponseStream())
                    {
                        using (var reader = XmlReader.Create(stream, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Parse, MaxCharactersFromEntities = 1024, XmlResolver = null }))
                        {
                            var msg = Message.CreateMessage(reader, Int32.MaxValue, MessageVersion.Soap12WSAddressing10);
                            if (msg.IsFault)
                                return ParseMessageFault(MessageFault.CreateFault(msg, Int16.MaxValue));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.Log();
            }

            return error;
        }

        private static Exception ParseMessageFault(MessageFault fault)
        {
            var code = fault.Code;
            if (code != null && (code.Name == "Sender" || code.Name == "Receiver") && code.Namespace == "http://www.w3.org/2003/05/soap-envelope")
            {
                var sub = code.SubCode;
                if (sub != null)
                {
                    // These four subcode local names count as an authorization failure; the
                    // subcode namespace is not checked.
                    if (sub.Name == "NotAuthorized" || sub.Name == "UserNotAuthorized" || sub.Name == "FailedAuthentication" || sub.Name == "OperationProhibited")
                        return new UnauthorizedAccessException("Access is unauthorized");
                    // Despite the names, detail gets the fault Reason text for the current culture
                    // and reason gets the inner text of the Detail element; each read fails
                    // independently, leaving its value empty or null.
                    string detail = "";
                    try
                    {
                        detail = fault.Reason.GetMatchingTranslation().Text;
                    }
                    catch (Exception e)
                    {
                        e.Log();
                    }

                    string reason = null;
                    if (fault.HasDetail)
                    {
                        try
                        {
                            reason = fault.GetDetail<System.Xml.XmlElement>().InnerText;
                        }
                        catch (Exception e)
                        {
                            e.Log();
                        }
                    }

                    // Example: Reason "Invalid argument" and Detail text "Value out of range" give
                    // "Invalid argument. Value out of range"; with only the Reason the message
                    // ends in ". ". If neither text is found, or the code is not Sender/Receiver
                    // with a subcode, a plain FaultException results.
                    if (!string.IsNullOrEmpty(detail) || !string.IsNullOrEmpty(reason))
                        return new Exception($"{(string.IsNullOrEmpty(detail) ? "" : $"{detail}. ")}{(string.IsNullOrEmpty(reason) ? "" : reason)}", new FaultException(fault));
                }
            }

            return new FaultException(fault);
        }

        async Task<TResult> OnError<TResult>(Task<TResult> task)
        {
            try
            {
                return await task;
            }
            catch (Exception e)
            {
                throw FireEvents(e.CorrectError());
            }
        }
        async Task OnError(Task task)
        {
            try
            {
                await task;
            }
            catch (Exception e)
            {
                throw FireEvents(e.CorrectError());
            }
        }

        /// <summary>
        /// func runs here, before OnError's try, so an exception it throws synchronously, before
        /// returning a task, reaches the caller through this task uncorrected and without raising
        /// Unauthorized; every overload below behaves the same way.
        /// </summary>
        public async Task<TResult> CorrectError<TResult>(Func<Task<TResult>> func)
        {
            return await OnError(func());
        }
        public async Task CorrectError(Func<Task> func)
        {
            await OnError(func());
        }

        public async Task<TResult> CorrectError<TArg1, TResult>(Func<TArg1, Task<TResult>> func, TArg1 arg1)
        {
            return await OnError(func(arg1));
        }
        public async Task CorrectError<TArg1>(Func<TArg1, Task> func, TArg1 arg1)
        {
            await OnError(func(arg1));
        }

        public async Task<TResult> CorrectError<TArg1, TArg2, TResult>(Func<TArg1, TArg2, Task<TResult>> func, TArg1 arg1, TArg2 arg2)
        {
            return await OnError(func(arg1, arg2));
        }
        public async Task CorrectError<TArg1, TArg2>(Func<TArg1, TArg2, Task> func, TArg1 arg1, TArg2 arg2)
        {
            await OnError(func(arg1, arg2));
        }

        public async Task<TResult> CorrectError<TArg1, TArg2, TArg3, TResult>(Func<TArg1, TArg2, TArg3, Task<TResult>> func, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            return await OnError(func(arg1, arg2, arg3));
        }
        public async Task CorrectError<TArg1, TArg2, TArg3>(Func<TArg1, TArg2, TArg3, Task> func, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            await OnError(func(arg1, arg2, arg3));
        }
    }
    public static class ExceptionEx
    {
        public static Exception CorrectError(this Exception error)
        {
            return ExceptionCorrector.CorrectError(error);
        }
    }
}
