namespace MelriNo
{
    using System;
    using Texts = MelriNo.Io.Texts;

    /// <summary>
    /// carries the result of a function, stores error messages in case of failures
    /// </summary>
    public class ResultClass
    {
        #region members

        /// <summary>
        /// internal error message, null indicating a successful result
        /// </summary>
        private string errorMessage;

        /// <summary>
        /// internal detailed error message, null indicating that there are no details
        /// </summary>
        private string details;

        #endregion

        #region construction

        /// <summary>
        /// Initializes a new instance of the ResultType class, default result is success.
        /// </summary>
        public ResultClass()
        {
            // Success means an empty or null errorMessage. No separate flag is stored.
            SetAsBool(true);
        }

        /// <summary>
        /// Initializes a new instance of the ResultType class as boolean result.
        /// </summary>
        /// <param name="value">boolean result</param>
        public ResultClass(bool value)
        {
            SetAsBool(value);
        }

        /// <summary>
        /// Initializes a new instance of the ResultType class.
        /// </summary>
        /// <param name="errorMessage">error message explaining a failure result</param>
        public ResultClass(string errorMessage)
        {
            // A null or empty message gives a success result.
            this.errorMessage = errorMessage;
        }

        /// <summary>
        /// Initializes a new instance of the ResultType class.
        /// </summary>
        /// <param name="errorMessage">error message explaining a failure result</param>
        /// <param name="details">detailed information about a failure result</param>
        public ResultClass(string errorMessage, string details)
        {
            this.errorMessage = errorMessage;
            this.details = details;
        }

        /// <summary>
        /// Initializes a new instance of the ResultType class.
        /// </summary>
        /// <param name="errorMessage">error message explaining a failure result</param>
        /// <param name="e">exception to derive information from</param>
        public ResultClass(string errorMessage, Exception e)
        {
            this.AssignException(errorMessage, e);
        }

        /// <summary>
        /// Initializes a new instance of the ResultType class.
        /// </summary>
        /// <param name="e">exception to derive information from</param>
        public ResultClass(Exception e)
        {
            // A UserException keeps its own message as the error message. Details come from the
            // inner exception if there is one, otherwise from the exception itself.
            if (e is UserException)
            {
                // in case the thrown exception is a user exception, 
                // the base exception message is taken as error message
                // if the user exception hasn't extended details, 
                // the inner details are taken as detail message
                if (e.InnerException != null)
                {
                    AssignException(e.Message, e.InnerException);
                }
                else
                {
                    if (string.IsNullOrEmpty(((UserException)e).Details))
                    {
                        AssignException(e.Message, e);
                    }
                    else
                    {
                        errorMessage = e.Message;
                        // Unlike AssignException, this does not append the current stack trace.
                        details = e.ToString();
                    }
                }
            }
            else
            {
                // use generic error message and exception details
                AssignException(Texts.ResultStandardExceptionMessage, e);
            }
        }

        #endregion

        #region property methods

        /// <summary>
        /// gets or sets the error message, returns empty string for success
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                // Null is reported as empty, so ToString, Equals and GetHashCode never see null.
                if (errorMessage == null)
                {
                    return string.Empty;
                }

                return errorMessage;
            }

            set { errorMessage = value; }
        }

        /// <summary>
        /// gets the boolean success equivalent
        /// </summary>
        /// <returns>true for success</returns>
        private bool GetAsBool()
        {
            return string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// sets the boolean success equivalent
        /// </summary>
        /// <param name="value">true for success</param>
        private void SetAsBool(bool value)
        {
            if (value)
            {
                errorMessage = string.Empty;
            }
            else
            {
                // A false result gets a generic message, because a failure needs a non-empty one.
                errorMessage = Texts.ResultClassError;
            }
        }

        /// <summary>
        /// gets or sets detailed information, returns empty string for success
        /// </summary>
        public string Details
        {
            get
            {
                if (details == null)
                {
                    return string.Empty;
                }

                return details;
            }

            set { details = value; }
        }

        #endregion

        #region methods

        /// <summary>
        /// appends stack trace info to detail message
        /// </summary>
        public void AddStackTraceToDetails()
        {
            try
            {
                // read stack trace info and add to details output
                string text = "\r\n Stacktrace:\r\n" + System.Environment.StackTrace;
                // When details is null, the concatenation yields the text alone.
                details += text;
            }
            catch (ArgumentOutOfRangeException)
            {
                // silently ignore
            }
        }

        /// <summary>
        /// assignes error message and details from exception
        /// </summary>
        /// <param name="errorMessage">error message explaining a failure result</param>
        /// <param name="e">exception to derive information from</param>
        public void AssignException(string errorMessage, Exception e)
        {
            this.errorMessage = errorMessage;
            // e must not be null. Its ToString already holds its own stack trace, and the current
            // one is added after it.
            this.details = e.ToString();

            AddStackTraceToDetails();
        }

        #endregion

        #region operators

        /// <summary>
        /// to stream out results as text
        /// </summary>
        /// <returns>returns the error message</returns>
        public override string ToString()
        {
            return ErrorMessage;
        }

        /// <summary>
        /// generates a hashcode
        /// </summary>
        /// <returns>generated hashcode</returns>
        public override int GetHashCode()
        {
            // As in Equals, only the message counts and details are ignored.
            return ErrorMessage.GetHashCode();
        }

        /// <summary>
        /// compares with an object for equality
        /// </summary>
        /// <param name="obj">object to compare with</param>
        /// <returns>true if equal</returns>
        public override bool Equals(object obj)
        {
            ResultClass value = obj as ResultClass;
            if ((object)value == null)
            {
                return false;
            }

            // All successes are equal to each other. Failures are equal when their messages match,
            // whatever their details.
            bool equal = value.ErrorMessage == this.ErrorMessage;
            return equal;
        }

        /// <summary>
        /// to test for equality
        /// </summary>
        /// <param name="left">left hand value</param>
        /// <param name="right">right hand value</param>
        /// <returns>true when equal</returns>
        public static bool operator ==(ResultClass left, ResultClass right)
        {
            // The same reference, including both null, is equal without comparing messages.
            if ((object)left == (object)right)
            {
                return true;
            }

            if (((object)left == null) || ((object)right == null))
            {
                return false;
            }

            bool equal = left.ErrorMessage == right.ErrorMessage;
            return equal;
        }

        /// <summary>
        /// to test for inequality
        /// </summary>
        /// <param name="left">left hand value</param>
        /// <param name="right">right hand value</param>
        /// <returns>true when unequal</returns>
        public static bool operator !=(ResultClass left, ResultClass right)
        {
            return !(left == right);
        }

        /// <summary>
        /// computing specialized AND two result types into a new one
        /// </summary>
        /// <param name="result1">first result</param>
        /// <param name="result2">second result</param>
        /// <returns>result either success when both results are successful or one of the two failing results</returns>
        public static ResultClass operator &(ResultClass result1, ResultClass result2)
        {
            // This returns one of the operands, not a copy, and the first failure wins. Success &
            // failure "b" gives "b"; failure "a" & failure "b" gives "a". result1 must not be
            // null.
            if (result1.GetAsBool())
            {
                // return second result
                return result2;
            }

            // return first result
            return result1;
        }

        /// <summary>
        /// implicit conversion to bool
        /// </summary>
        /// <param name="value">result type to convert</param>
        /// <returns>converted bool value</returns>
        public static implicit operator bool(ResultClass value)
        {
            // A null result throws here rather than counting as a failure.
            return value.GetAsBool();
        }

        /// <summary>
        /// implicit conversion from bool
        /// </summary>
        /// <param name="value">bool to convert</param>
        /// <returns>converted result type</returns>
        public static implicit operator ResultClass(bool value)
        {
            return new ResultClass(value);
        }

        /// <summary>
        /// true operator, lets two results be combined with &&
        /// </summary>
        /// <param name="value">result type to test</param>
        /// <returns>true for success</returns>
        public static bool operator true(ResultClass value)
        {
            return value.GetAsBool();
        }

        /// <summary>
        /// false operator, lets two results be combined with &&
        /// </summary>
        /// <param name="value">result type to test</param>
        /// <returns>true for a failure</returns>
        public static bool operator false(ResultClass value)
        {
            // Together with operator true and &, a && b is evaluated as false(a) ? a : a & b. So b
            // is evaluated only after a succeeds, and the first failure is the result.
            return !value.GetAsBool();
        }

        #endregion
    }
}
