namespace EvroNo.Common.Model
{
    /// <summary>
    /// The outcome of an API call: success, or failure with a message.
    /// </summary>
    public class Result
    {
        /// <summary>
        /// Initializes a new successful result.
        /// </summary>
        public Result()
        {
            WasSuccessful = true;
        }

        /// <summary>
        /// Initializes a new failed result with its message.
        /// </summary>
        /// <param name="message">Why the call failed.</param>
        public Result(string message)
        {
            WasSuccessful = false;
            Message = message;
        }

        /// <summary>
        /// Gets or sets a flag indicating if the call succeeded.
        /// </summary>
        /// <value>If <c>true</c>, the call succeeded.</value>
        public bool WasSuccessful { get; set; }

        /// <summary>
        /// Gets or sets the message; set when the call failed.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }
    }

    /// <summary>
    /// The outcome of an API call that returns a value.
    /// </summary>
    /// <typeparam name="T">The type of the value returned.</typeparam>
    public class Result<T> : Result
    {
        /// <summary>
        /// Initializes a new successful result without a value.
        /// </summary>
        public Result()
        {
        }

        /// <summary>
        /// Initializes a new successful result with its value.
        /// </summary>
        /// <param name="returnValue">The value returned.</param>
        public Result(T returnValue)
        {
            ReturnValue = returnValue;
        }

        /// <summary>
        /// Initializes a new failed result with its message.
        /// </summary>
        /// <param name="message">Why the call failed.</param>
        public Result(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Gets or sets the value returned.
        /// </summary>
        /// <value>The value returned.</value>
        public T ReturnValue { get; set; }
    }
}
